/*
 * Runs the server side of one HTTP connection on top of a TLS server object. FServer decrypts
 * incoming bytes and passes them to IntDoData, which feeds them through ProcessRawData according
 * to FConnStage: header parsing, body decoding (chunked framing first, then gzip or deflate), or
 * raw tunnel pass-through. Authentication works on the current request and session fields and
 * sends its own replies through the Send helpers. It covers Basic and Digest headers, a login web
 * form backed by sessions and CSRF tokens, and the OAuth2 authorization-code, implicit, password,
 * refresh and client-credential flows. A response is written as SendResponseHeaders, then any
 * number of SendResponseData calls, then ResponseComplete; output passes compression, then
 * chunking, then FServer. FCurrentRequestParams and FCurrentResponseParams hold the single request
 * and response in flight and are freed as each one ends.
 */
using System;
using System.IO;
using System.Text;
using SBStringList;
using SBHTTPSCommon;
using SBOAuth2;
using SBX509;
using SBSSLCommon;
using SBSSLServer;
using SBUtils;

namespace SBHTTPSServer
{

	public partial class TElHTTPSServer : SBBaseClasses.TElTransportControlBase, SBSSLCommon.IElSSLCertificateHandlerContainer
	{
		/// <summary>
		/// Server-side keep-alive switch. The built-in 401, status and login-page responses AND it
		/// with the request's own keep-alive wish, so turning it off makes each of them close the
		/// connection after sending.
		/// </summary>
		protected internal bool FAllowKeepAlive;

		/// <summary>
		/// Realm text placed in the Basic and Digest challenges. SendAuthRequired throws if it is
		/// empty, so header authentication cannot run without a realm.
		/// </summary>
		protected internal string FAuthRealm;

		/// <summary>
		/// When true, CheckAuthorization accepts Authorization headers that start with "Basic", and
		/// AddAuthHeaders offers a Basic challenge. It can be on together with FAuthDigest, in
		/// which case both challenges are sent.
		/// </summary>
		protected internal bool FAuthBasic;

		/// <summary>
		/// When true, Digest headers are accepted and a Digest challenge carrying a self-dating
		/// nonce is offered. DoGetUserDigestAuthInfo then requires its handler to be set.
		/// </summary>
		protected internal bool FAuthDigest;

		/// <summary>
		/// Digest nonce lifetime in seconds, counted from the UTC time embedded at the start of the
		/// nonce. Zero or a negative value turns the age check in ValidateDigestNonce off.
		/// </summary>
		protected internal int FAuthDigestExpire;

		/// <summary>
		/// When true, a built-in error or login response to a request that carries a body (positive
		/// Content-Length or chunked) closes the connection. Otherwise the connection is kept open
		/// and the unread body is consumed before the next request.
		/// </summary>
		protected internal bool FCloseConnectionOnUnauthorizedData;

		protected internal bool FAllowOptionsResponseWithoutAuth;

		/// <summary>
		/// SRP credential lookup handler. FServer's OnGetSrpDb reaches it through DoGetSrpDb, which
		/// reports false when it is not set.
		/// </summary>
		protected internal SBSSLServer.TSBServerSrpDbNeededEvent FSRPDbNeeded;

		/// <summary>
		/// Receives each decoded piece of request body, and raw bytes in tunnel mode, from DoData.
		/// </summary>
		protected internal SBUtils.TSBDataEvent FOnData;

		/// <summary>
		/// Supplies the stored Digest credentials for a user name. CheckDigestAuth cannot work
		/// without it; DoGetUserDigestAuthInfo throws when it is null.
		/// </summary>
		protected internal TSBGetUserDigestAuthInfoEvent FOnGetUserDigestAuthInfo;

		/// <summary>
		/// Decides whether a user name and secret are valid for Basic, login-form and OAuth2
		/// password logins. DoVerifyUserAuthInfo throws when it is null.
		/// </summary>
		protected internal TSBVerifyUserAuthInfoEvent FOnVerifyUserAuthInfo;

		/// <summary>
		/// Transport read handler. FServer pulls raw bytes from it through DoReceive.
		/// </summary>
		protected internal SBUtils.TSBReceiveEvent FOnReceive;

		/// <summary>
		/// Transport write handler. It gets the bytes FServer produces, through DoSend.
		/// </summary>
		protected internal SBUtils.TSBSendEvent FOnSend;

		protected internal SBUtils.TSBOpenConnectionEvent FOnOpenConnection;

		protected internal SBTypes.TNotifyEvent FOnCiphersNegotiated;

		protected internal SBUtils.TSBErrorEvent FOnSSLError;

		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;

		protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;

		protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;

		protected internal SBSSLServer.TSBServerKeyNeededEvent FOnKeyNeeded;

		protected internal SBSSLCommon.TSBRenegotiationStartEvent FOnRenegotiationStart;

		protected internal SBSSLServer.TSBCertificateURLsEvent FOnCertificateURLs;

		protected internal SBUtils.TSBCloseConnectionEvent FOnCloseConnection;

		/// <summary>
		/// Raised by DoRequestHeadersReceived once a request header is parsed. It may clear Accept
		/// to refuse the request.
		/// </summary>
		protected internal TSBHTTPRequestHeadersEvent FOnRequestHeadersReceived;

		protected internal TSBHTTPAfterAuthorizationEvent FOnAfterAuthorization;

		/// <summary>
		/// Raised at the end of DoRequestBodyReceived when FFireOnBodyEvent is set, and not at all
		/// for token-endpoint requests that the OAuth2 code answers itself.
		/// </summary>
		protected internal TSBHTTPRequestBodyEvent FOnRequestBodyReceived;

		protected internal TSBHTTPBeforeWebSocketServerUsedEvent FOnBeforeWebSocketServerUsed;

		protected internal TSBHTTPWebSocketConnectionEstablishedEvent FOnWebSocketConnectionEstablished;

		/// <summary>
		/// Given the full list of response header lines after everything else is added, so a
		/// handler can still edit, add or remove lines.
		/// </summary>
		protected internal SBHTTPSCommon.TSBHTTPHeadersEvent FOnPreparedHeaders;

		/// <summary>
		/// Bytes received but not yet consumed, such as a header split across two TLS records.
		/// IntDoData appends the next delivery to them and parses the combined array from the
		/// start.
		/// </summary>
		protected internal byte[] FInBuffer;

		/// <summary>
		/// Chooses what ProcessRawData does with incoming bytes: parse a header, decode a body, or
		/// pass data through untouched in tunnel mode. Finishing a body resets it to the header
		/// stage so the next bytes start a new request.
		/// </summary>
		protected internal TSBHTTPServerConnStage FConnStage;

		/// <summary>
		/// TLS engine that owns the transport. Nearly all SSL properties read and write its fields
		/// directly, and its events are routed to the Do* handlers set up in the constructor.
		/// </summary>
		protected internal SBSSLServer.TElSSLServer FServer;

		/// <summary>
		/// Decoder for chunked request bodies. InitializeFields puts it in decode mode.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPChunkedProcessor FReqChunkedProcessor;

		/// <summary>
		/// Encoder that frames response data as chunks. It is reset in encode mode each time a
		/// response header is composed.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPChunkedProcessor FRespChunkedProcessor;

		/// <summary>
		/// Decompressor for gzip or deflate request bodies. It is used only when Transfer-Encoding
		/// listed one of them.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FReqCompressedProcessor;

		/// <summary>
		/// Compressor for response bodies. It is reset after the header is composed and then told
		/// which coding to use by SendResponseHeaders.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FRespCompressedProcessor;

		/// <summary>
		/// Request currently being parsed or answered. It is null between requests, created when
		/// header bytes arrive, and freed when its body completes or a built-in response closes the
		/// connection.
		/// </summary>
		protected internal TElHTTPServerRequestParams FCurrentRequestParams;

		/// <summary>
		/// Response currently being written. SendResponseHeaders stores the caller's object here
		/// and ResponseComplete frees it, so the caller hands over ownership and must not free it.
		/// </summary>
		protected internal TElHTTPServerResponseParams FCurrentResponseParams;

		/// <summary>
		/// WebSocket server used after an upgrade. Close shuts it before the TLS layer, and Destroy
		/// frees it.
		/// </summary>
		protected internal SBWebSocketServer.TElWebSocketServer FWSServer;

		protected internal bool FSendForbiddenAuto;

		/// <summary>
		/// Session store. DoRequestBodyReceived parses collected login and token bodies only when
		/// it is set, and OAuth2 code exchange and refresh look sessions up in it.
		/// </summary>
		protected internal TElHTTPCustomSessionManager FSessionManager;

		protected internal string FLoginURL;

		protected internal string FLogoutURL;

		/// <summary>
		/// Selects login-form authentication in CheckAuthorization instead of Authorization
		/// headers.
		/// </summary>
		protected internal bool FAuthWebForm;

		/// <summary>
		/// Login page HTML. SendAuthRequiredPage replaces %URL%, %LOGIN% and %PASSWORD%, and, with
		/// CSRF protection on, %CSRF% and %CSRF_TOKEN%.
		/// </summary>
		protected internal string FAuthFormTemplate;

		/// <summary>
		/// When true, DoData copies body bytes into FCollectedData for DoRequestBodyReceived to
		/// parse as form parameters. It is cleared once the body has been handled.
		/// </summary>
		protected internal bool FCollectReceivedData;

		/// <summary>
		/// Body bytes gathered while FCollectReceivedData is set. They are released as soon as they
		/// are turned into a string.
		/// </summary>
		protected internal byte[] FCollectedData;

		/// <summary>
		/// Upper bound in bytes on FCollectedData. A piece that would push the total past it is not
		/// collected.
		/// </summary>
		protected internal int FLoginRequestSizeLimit;

		/// <summary>
		/// Session lifetime value passed to TElHTTPSession.Generate. When it is positive, session
		/// cookies get an Expires attribute taken from the session.
		/// </summary>
		protected internal int FSessionTTL;

		/// <summary>
		/// Access-token lifetime in seconds. It is multiplied by 1000 to set TokenExpires in
		/// milliseconds and is sent unchanged as expires_in.
		/// </summary>
		protected internal int FTokenTTL;

		/// <summary>
		/// Cookie name that ExtractSessionID looks for and that new session cookies are written
		/// with.
		/// </summary>
		protected internal string FSessionCookieName;

		/// <summary>
		/// Session of the current request. The login-form and OAuth2 authorization paths read and
		/// change it without a null check, except ProcessOAuth2Request, which throws if it is null.
		/// </summary>
		protected internal TElHTTPSession FCurrentSession;

		/// <summary>
		/// Set-Cookie value waiting to be sent. The next SendPageWithStatusCode or
		/// SendAuthRequiredPage adds it to its response and then clears it, so it goes out once.
		/// </summary>
		protected internal string FCurrentCookie;

		protected internal TSBHTTPSessionCreateEvent FOnSessionCreate;

		protected internal TSBHTTPSessionEvent FOnSessionDestroy;

		protected internal TSBHTTPSessionEvent FOnSessionUpdate;

		protected internal TSBHTTPSessionEvent FOnAuthorizationDenied;

		protected internal TSBHTTPSessionEvent FOnAuthenticationSucceed;

		protected internal TSBOAuth2GrantTypeRequestedEvent FOnOAuth2PasswordGrantTypeRequested;

		protected internal TSBOAuth2GrantTypeRequestedEvent FOnOAuth2ClientCredentialsGrantTypeRequested;

		protected internal string FAuthFormLoginFieldName;

		protected internal string FAuthFormPasswordFieldName;

		protected internal string FCSRFFieldName;

		protected internal string FAfterLogoutPage;

		protected internal string FAuthorizationDeniedPage;

		protected internal string FAuthDenyURL;

		protected internal string FAuthAllowURL;

		/// <summary>
		/// Token scheme word, "Bearer" by default. It is written as token_type in token responses,
		/// and ExtractAccessToken requires it as the first word of the Authorization header.
		/// </summary>
		protected internal string FTokenType;

		/// <summary>
		/// Gates OnRequestBodyReceived. SendAuthRequiredPage clears it so the rest of a request
		/// answered with the login page does not reach that handler.
		/// </summary>
		protected internal bool FFireOnBodyEvent;

		/// <summary>
		/// Length in characters of the random authorization codes and the access and refresh
		/// tokens.
		/// </summary>
		protected internal int FTokenLength;

		/// <summary>
		/// Number of login-form attempts allowed per session before posts get 403. Zero or less
		/// removes the limit.
		/// </summary>
		protected internal int FMaxLoginAttempts;

		protected internal bool FUseOAuth2;

		/// <summary>
		/// Registered OAuth2 clients, looked up by client id. The token endpoint and the
		/// authorization pages read it without a null check.
		/// </summary>
		protected internal TElHTTPOAuth2CustomApplicationStorage FApplicationInfoStorage;

		protected internal string FAuthorizationURL;

		protected internal string FTokenURL;

		/// <summary>
		/// OAuth2 consent page HTML. PrepareConfirmationPage fills %APPNAME%, %SCOPE%, %DENY_URL%
		/// and %ALLOW_URL%.
		/// </summary>
		protected internal string FConfirmPageTemplate;

		/// <summary>
		/// When true, login pages embed a per-session random token and login posts must send it
		/// back in the FCSRFFieldName field, or they get 400.
		/// </summary>
		protected internal bool FUseCSRFAttacksProtection;

		/// <summary>
		/// Adds one WWW-Authenticate challenge per enabled scheme to CustomHeaders, Basic first and
		/// then Digest. The Digest nonce begins with the Base64 form of the current UTC time and
		/// ends with random text. ValidateDigestNonce reads that time back to judge the nonce's
		/// age, so the server stores no nonce list.
		/// </summary>
		protected internal void AddAuthHeaders(SBStringList.TElStringList CustomHeaders, bool Stale)
		{
			TElHTTPSServer self;
			self = this;

			if (self.AuthBasic)
			{
				CustomHeaders.Add("WWW-Authenticate: Basic realm=\"" + self.AuthRealm + "\"");
			}
			if (self.AuthDigest)
			{
				// Offers only qop="auth"; the nonce and opaque values are appended below.
				string header = "WWW-Authenticate: Digest realm=\"" + self.AuthRealm + "\", qop=\"auth\", nonce=\"";
				// Five random bytes become lower-case text. SuffixString pads it on the right with
				// '0' up to 10 characters if it is shorter, and the Base64 time string is placed
				// in front.
				byte[] rand = __Global.GenerateRandomArray(5);
				string str = SBStrUtils.__Global.LowerCase(SBUtils.__Global.BinaryToString(rand));
				str = SBEncoding.__Global.Base64EncodeString(SBUtils.__Global.DateTimeToUTCTime(SBUtils.__Global.DateTimeUtcNow(), false), true) + SBStrUtils.__Global.SuffixString(str, 10 - (str == null ? 0 : str.Length), '0');
				header = header + str + "\", opaque=\"";
				SBUtils.__Global.ReleaseArray(ref rand);
				SBUtils.__Global.ReleaseString(ref str);

				// Sixteen random bytes are rendered the same way and padded on the left with '0'
				// to 32 characters to form the opaque value.
				byte[] rndData = __Global.GenerateRandomArray(16);
				string tmpStr = SBStrUtils.__Global.LowerCase(SBUtils.__Global.BinaryToString(rndData));
				tmpStr = SBStrUtils.__Global.PrefixString(tmpStr, 32 - (tmpStr == null ? 0 : tmpStr.Length), '0');
				header = header + tmpStr + "\"";

				// stale=TRUE tells the client that its credentials were accepted but the nonce is
				// too old, so it can retry with the new nonce without asking the user again.
				if (Stale)
				{
					header = header + ", stale=TRUE";
				}

				CustomHeaders.Add(header);
				SBUtils.__Global.ReleaseArray(ref rndData);
				SBUtils.__Global.ReleaseString(ref tmpStr);
			}
		}

		/// <summary>
		/// Returns true when the current request may go on. When it returns false it has usually
		/// already sent a 401 challenge or the login page, so the caller should stop processing the
		/// request.
		/// </summary>
		protected internal bool CheckAuthorization()
		{
			bool result;

			bool noAuth;
			TElHTTPSServer self;
			self = this;

			// Only requests flagged RequireAuth and not SkipAuth are checked; every other request
			// passes at once.
			if ((FCurrentRequestParams.RequireAuth) && (!FCurrentRequestParams.SkipAuth))
			{
				result = false;
				if (!self.AuthWebForm)
				{

					// With no Authorization header, a fresh challenge is sent. Otherwise the
					// upper-cased header is matched against "BASIC" or "DIGEST" for enabled
					// schemes only, and substrings from 6 and 7 skip "Basic " and "Digest ". A
					// header naming a scheme that is not enabled leaves the result false.
					if (SBStrUtils.__Global.StringIsEmpty(FCurrentRequestParams.Authorization))
					{
						self.SendAuthRequired(false);
					}
					else if (self.AuthBasic && SBStrUtils.__Global.StringStartsWith(SBStrUtils.__Global.StringToUpper(FCurrentRequestParams.Authorization), "BASIC"))
						result = self.CheckBasicAuth(SBStrUtils.__Global.StringSubstring(FCurrentRequestParams.Authorization, 6));
					else if (self.AuthDigest && SBStrUtils.__Global.StringStartsWith(SBStrUtils.__Global.StringToUpper(FCurrentRequestParams.Authorization), "DIGEST"))
						result = self.CheckDigestAuth(SBStrUtils.__Global.StringSubstring(FCurrentRequestParams.Authorization, 7));
				}
				else
				{
					// In form mode only an existing but unauthenticated session gets the login
					// page. With no current session at all the request is allowed.
					noAuth = (FCurrentSession != null) && (!FCurrentSession.Authenticated);
					if (noAuth)
						self.SendAuthRequiredPage();
					else
						result = true;
				}
			}
			else
				result = true;

			return result;
		}

		/// <summary>
		/// Checks Basic credentials and sends a new 401 challenge when they are rejected.
		/// UserParams is the Base64 text after "Basic "; once decoded, "user1:pw" splits at ':'
		/// into user name user1 and password pw, which go to OnVerifyUserAuthInfo.
		/// </summary>
		protected internal bool CheckBasicAuth(string UserParams)
		{
			bool result;

			string str;
			string username;
			string password;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					// The log shows only asterisks, one per character of the encoded credentials,
					// so no secret reaches the dump.
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBasicAuth", "UserParams: " + new String('*', UserParams == null ? 0 : UserParams.Length));
				}
			}
			str = SBEncoding.__Global.Base64DecodeString(UserParams);
			username = "";
			password = "";
			SBStrUtils.__Global.StringSplitPV(str, out username, out password, ':');
			// The user name is stored on the request before verification, so handlers see who
			// tried even when the attempt fails.
			FCurrentRequestParams.Username = username;
			// The handler must set result to true to accept; leaving it untouched counts as a
			// rejection.
			result = false;
			DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism.hamBasic, username, password, ref result);

			if (!result)
			{
				self.SendAuthRequired(false);
			}

			SBUtils.__Global.ReleaseString(ref password);
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBasicAuth", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Checks a Digest Authorization header in stages. The quoted URI must match, the handler
		/// must supply credentials, the recomputed hash must equal the client's response, and
		/// finally the nonce must not be too old. Each failing stage except the last sends a plain
		/// 401 challenge; the nonce check sends a stale challenge itself.
		/// </summary>
		protected internal bool CheckDigestAuth(string UserParams)
		{
			bool result;
			TElDigestAuth sbDigestAuth;
			string hash;
			string pass = null;
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckDigestAuth", "UserParams: " + UserParams);
				}
			}
			sbDigestAuth = new TElDigestAuth();
			try
			{
				// The method is set before Init because the Digest hash covers both the request
				// method and the URI.
				sbDigestAuth.RequestMethod = FCurrentRequestParams.FMethodStr;
				sbDigestAuth.Init(UserParams);
				result = false;
				// The URI quoted inside the Digest header must equal the request URL exactly. For
				// example, "/a?x=1" against "/a" is refused with a new challenge.
				if (sbDigestAuth.RequestURI == FCurrentRequestParams.URL)
				{
					string pass2 = "";
					FCurrentRequestParams.Username = sbDigestAuth.UserName;
					// The first call asks with PasswordExpected false, so the handler may accept
					// and supply stored digest information directly.
					DoGetUserDigestAuthInfo(sbDigestAuth.UserName, false, ref pass, ref result);
					// If the handler accepted but returned empty information, a second call asks
					// for the plain password instead. That password is placed on the digest
					// object.
					if ((result) && (pass == ""))
					{
						DoGetUserDigestAuthInfo(sbDigestAuth.UserName, true, ref pass2, ref result);
						if (result)
							sbDigestAuth.FPassword = pass2;
					}

					if (result)
					{
						// The expected response is computed from the parsed parameters and
						// compared as text with the client's response value.
						hash = sbDigestAuth.CalcHash(pass);
						result = hash == sbDigestAuth.Response;
						SBUtils.__Global.ReleaseString(ref hash);

						if (result)
							result = self.ValidateDigestNonce(sbDigestAuth.Nonce);
						else
							self.SendAuthRequired(false);
					}
					else
						self.SendAuthRequired(false);
				}
				else
					self.SendAuthRequired(false);
			}
			finally
			{
				// The digest helper is freed in the finally block, even when a handler throws.
				object __tempObject24 = sbDigestAuth;
				SBUtils.__Global.FreeAndNil(ref __tempObject24);
				sbDigestAuth = (TElDigestAuth)(__tempObject24);
			}

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckDigestAuth", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Authenticates an OAuth2 client from a Basic Authorization header and returns its id in
		/// ClientID. An unknown id or a secret that does not match the stored one gives false.
		/// </summary>
		protected internal bool CheckBasicAuthForOAuth2(out string ClientID)
		{
			bool result;
			string authStr;
			string decStr;
			string clientSecret;
			TElHTTPOAuth2ApplicationInfo info;

			TElHTTPSServer self;
			self = this;

			ClientID = SBStrUtils.__Global.EmptyString;
			// No Authorization header counts as success with an empty ClientID. This makes client
			// authentication optional for the password grant, while the client_credentials branch
			// checks for the header on its own.
			if (SBStrUtils.__Global.StringIsEmpty(FCurrentRequestParams.Authorization))
			{
				result = true;
				return result;
			}

			// An Authorization header with any scheme other than Basic is a failure.
			if (!SBStrUtils.__Global.StringStartsWith(SBStrUtils.__Global.StringToUpper(FCurrentRequestParams.Authorization), "BASIC"))
			{
				result = false;
				return result;
			}

			// Position 6 skips "Basic "; the decoded text splits at ':' into client id and client
			// secret.
			authStr = SBStrUtils.__Global.StringSubstring(FCurrentRequestParams.Authorization, 6);
			decStr = SBEncoding.__Global.Base64DecodeString(authStr);
			SBStrUtils.__Global.StringSplitPV(decStr, out ClientID, out clientSecret, ':');

			info = FApplicationInfoStorage.Find(ClientID);
			result = (info != null) && SBStrUtils.__Global.StringEquals(clientSecret, info.ClientSecret);

			SBUtils.__Global.ReleaseString(ref authStr);
			SBUtils.__Global.ReleaseString(ref decStr);
			SBUtils.__Global.ReleaseString(ref clientSecret);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBasicAuthForOAuth2", "ClientID: " + ClientID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBasicAuthForOAuth2", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Forwards a Digest credential lookup to OnGetUserDigestAuthInfo and logs the outcome with
		/// the values masked. It throws EElHTTPSServerError when no handler is set, so enabling
		/// Digest requires the handler.
		/// </summary>
		protected internal virtual void DoGetUserDigestAuthInfo(string Username, bool PasswordExpected, ref string AuthInfo, ref bool Accept)
		{
			TElHTTPSServer self;
			self = this;

			if (FOnGetUserDigestAuthInfo == null)
				throw new EElHTTPSServerError(100358, "Unable to authorize the user using Digest authentication: OnGetUserDigestAuthInfo event handler has not been assigned.");

			FOnGetUserDigestAuthInfo(this, FCurrentRequestParams, Username, PasswordExpected, ref AuthInfo, ref Accept);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoGetUserPassword", "Username: " + new String('*', Username == null ? 0 : Username.Length) + ", Password: " + new String('*', AuthInfo == null ? 0 : AuthInfo.Length));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoGetUserPassword", "Accept: " + SBUtils.__Global.SBBoolToStr(Accept));
				}
			}
		}

		/// <summary>
		/// Forwards a credential check to OnVerifyUserAuthInfo and throws when no handler is set.
		/// Basic logins pass hamBasic here; both the login form and the OAuth2 password grant pass
		/// hamOAuth2.
		/// </summary>
		protected internal virtual void DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism AuthMechanism, string Username, string AuthInfo, ref bool Accept)
		{
			TElHTTPSServer self;
			self = this;

			if (FOnVerifyUserAuthInfo == null)
				throw new EElHTTPSServerError(100358, "Unable to authorize the user: OnVerifyUserAuthInfo event handler has not been assigned.");

			FOnVerifyUserAuthInfo(this, FCurrentRequestParams, AuthMechanism, Username, AuthInfo, ref Accept);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoVerifyUserAuthInfo", "Username: " + new String('*', Username == null ? 0 : Username.Length) + ", AuthInfo: " + new String('*', AuthInfo == null ? 0 : AuthInfo.Length));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoVerifyUserAuthInfo", "Accept: " + SBUtils.__Global.SBBoolToStr(Accept));
				}
			}
		}

		/// <summary>
		/// Last stop for body bytes before the user's OnData handler. While a login or token body
		/// is being collected, it also appends the bytes to FCollectedData.
		/// </summary>
		protected internal void DoData(byte[] Buffer)
		{
			TElHTTPSServer self;
			self = this;
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoData", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoData", Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				}
			}
			// A piece is collected only if the new total stays within the limit. With the default
			// 10240, holding 10000 bytes and getting 300 more gives 10300, so that piece is left
			// out and the collected body stays incomplete.
			if ((FCollectReceivedData) && ((FCollectedData == null ? 0 : FCollectedData.Length) + (Buffer == null ? 0 : Buffer.Length) <= FLoginRequestSizeLimit))
			{
				FCollectedData = SBUtils.__Global.SBConcatArrays(FCollectedData, Buffer);
			}

			if (FOnData != null)
			{
				FOnData(this, Buffer);
			}
		}

		/// <summary>
		/// Handler for FServer.OnData, which receives decrypted bytes. It repeatedly lets
		/// ProcessRawData consume what it can from the stashed and new bytes. When a body of known
		/// length is complete it finishes the request, and it keeps any tail that cannot be
		/// processed yet in FInBuffer.
		/// </summary>
		protected internal virtual void IntDoData(System.Object Sender, byte[] Buffer)
		{
			byte[] data;
			int offset;
			int size;
			int readBytes;
			int restBytes;
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "IntDoData", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "IntDoData", Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				}
			}

			// Leftover bytes from an earlier delivery go first, so a split header or chunk line is
			// parsed as one piece.
			if ((FInBuffer == null ? 0 : FInBuffer.Length) > 0)
			{
				FInBuffer = SBUtils.__Global.SBConcatArrays(FInBuffer, Buffer);
				data = FInBuffer;
				size = FInBuffer == null ? 0 : FInBuffer.Length;
			}
			else
			{
				data = Buffer;
				size = Buffer == null ? 0 : Buffer.Length;
			}

			offset = 0;
			while (true)
			{
				// ProcessRawData returns how many bytes of data[offset..offset+size) it consumed,
				// and it may change FConnStage as it goes.
				readBytes = self.ProcessRawData(data, offset, size);
				// A body with a known Content-Length is complete once the received count equals
				// it. The body event fires, the request is freed, and the stage returns to header
				// so the remaining bytes start the next request.
				if ((FConnStage == TSBHTTPServerConnStage.csBody) && (FCurrentRequestParams.ContentLength >= 0) && (FCurrentRequestParams.ContentLength == FCurrentRequestParams.FContentReceived))
				{
					self.DoRequestBodyReceived(FCurrentRequestParams);
					object __tempObject1 = FCurrentRequestParams;
					SBUtils.__Global.FreeAndNil(ref __tempObject1);
					FCurrentRequestParams = (TElHTTPServerRequestParams)(__tempObject1);
					FConnStage = TSBHTTPServerConnStage.csHeader;
				}

				// Example: 100 new bytes, and the header takes 60, so the loop goes on at offset
				// 60 with size 40. If the body then takes all 40, restBytes becomes 0 and the loop
				// ends.
				restBytes = size - readBytes;
				if (restBytes > 0)
				{
					// Some bytes were consumed and more remain, so the loop runs again on the
					// rest, possibly in a new stage.
					if (readBytes != 0)
					{
						offset = offset + readBytes;
						size = restBytes;
						continue;
					}

					// Nothing more can be consumed yet, so the last restBytes bytes are kept.
					// Taken from Buffer they are copied into a new stash; already in FInBuffer
					// they are moved to its front and the array is shortened.
					if (data == Buffer)
					{
						SBUtils.__Global.SetLength(ref FInBuffer, restBytes);
						SBUtils.__Global.SBMove(Buffer, (Buffer == null ? 0 : Buffer.Length) - restBytes, FInBuffer, 0, restBytes);
					}
					else
					{
						SBUtils.__Global.SBMove(FInBuffer, (FInBuffer == null ? 0 : FInBuffer.Length) - restBytes, FInBuffer, 0, restBytes);
						SBUtils.__Global.SetLength(ref FInBuffer, restBytes);
					}

					break;
				}

				// Everything was consumed. A stash that held the data is emptied so it is not
				// processed again next time.
				if (data == FInBuffer)
					SBUtils.__Global.SetLength(ref FInBuffer, 0);

				break;
			}
		}

		/// <summary>
		/// Looks for the session cookie among the request's cookie strings and returns its value.
		/// Each string is split at ';' or ',' outside double quotes, and each piece is split at
		/// '='. The first piece whose name equals FSessionCookieName wins; for example "theme=dark;
		/// &lt;cookie name&gt;=abc123" yields abc123.
		/// </summary>
		protected internal bool ExtractSessionID(TElHTTPServerRequestParams RequestInfo, out string SessionID)
		{
			bool result;
			TElStringTokenizer tkCookies, tkParams;
			TElStringList cookieParams;
			string paramName = null;
			string paramValue = null;
			int I;
			int J;
			TElHTTPSServer self;
			self = this;

			SessionID = SBStrUtils.__Global.EmptyString;
			result = false;
			tkCookies = new TElStringTokenizer();
			try
			{
				// Quotes are recognised so a quoted cookie value containing ';' or ',' is not
				// split, and the quotes stay on the piece until the second tokenizer trims them.
				tkCookies.Delimiters = ";,";
				tkCookies.OpeningQuote = '"';
				tkCookies.ClosingQuote = '"';
				tkCookies.TrimQuotes = false;
				tkCookies.TrimSpaces = true;
				tkCookies.ReturnEmptyTokens = false;

				tkParams = new TElStringTokenizer();
				try
				{
					// The second tokenizer splits name from value at '=', strips surrounding
					// quotes, and keeps empty tokens.
					tkParams.Delimiters = "=";
					tkParams.TrimQuotes = true;
					tkParams.ReturnEmptyTokens = true;

					for (I = 0; I <= RequestInfo.Cookies.Count - 1; ++I)
					{
						tkCookies.SourceString = RequestInfo.Cookies[I];
						cookieParams = tkCookies.GetAll();
						try
						{
							for (J = 0; J <= cookieParams.Count - 1; ++J)
							{
								tkParams.SourceString = cookieParams[J];
								if ((tkParams.GetNext(ref paramName)) && (tkParams.GetNext(ref paramValue)) && (SBStrUtils.__Global.StringEquals(FSessionCookieName, paramName)))
								{
									SessionID = paramValue;
									result = true;
									// Returning here still runs the three finally blocks, so the
									// piece list and both tokenizers are freed on the early exit
									// too.
									return result;
								}
							}
						}
						finally
						{
							object __tempObject7 = cookieParams;
							SBUtils.__Global.FreeAndNil(ref __tempObject7);
							cookieParams = (TElStringList)(__tempObject7);

						}
					}
				}
				finally
				{
					object __tempObject8 = tkParams;
					SBUtils.__Global.FreeAndNil(ref __tempObject8);
					tkParams = (TElStringTokenizer)(__tempObject8);

				}
			}
			finally
			{
				object __tempObject9 = tkCookies;
				SBUtils.__Global.FreeAndNil(ref __tempObject9);
				tkCookies = (TElStringTokenizer)(__tempObject9);

			}

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ExtractSessionID", "SessionID: " + SessionID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ExtractSessionID", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Logs and raises OnSessionCreate with the cookie text that was queued for the new
		/// session.
		/// </summary>
		protected internal void DoSessionCreate(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session, string Cookie)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSessionCreate", "RequestInfo URL: " + RequestInfo.URL);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSessionCreate", "Cookie: " + Cookie);
				}
			}

			if (FOnSessionCreate != null)
				FOnSessionCreate(this, RequestInfo, Session, Cookie);
		}

		/// <summary>
		/// Logs and raises OnSessionUpdate; the login-form path calls it after marking the session
		/// authenticated.
		/// </summary>
		protected internal void DoSessionUpdate(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSessionUpdate", "RequestInfo URL: " + RequestInfo.URL);
				}
			}

			if (FOnSessionUpdate != null)
				FOnSessionUpdate(this, RequestInfo, Session);
		}

		/// <summary>
		/// Logs and raises OnSessionDestroy when a handler is set.
		/// </summary>
		protected internal void DoSessionDestroy(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSessionDestroy", "RequestInfo URL: " + RequestInfo.URL);
				}
			}

			if (FOnSessionDestroy != null)
				FOnSessionDestroy(this, RequestInfo, Session);
		}

		/// <summary>
		/// Logs and raises OnAuthorizationDenied when a handler is set.
		/// </summary>
		protected internal void DoAuthorizationDenied(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAuthorizationDenied", "RequestInfo URL: " + RequestInfo.URL);
				}
			}

			if (FOnAuthorizationDenied != null)
				FOnAuthorizationDenied(this, RequestInfo, Session);
		}

		/// <summary>
		/// Logs and raises OnAuthenticationSucceed. The login-form path calls it after
		/// OnSessionUpdate.
		/// </summary>
		protected internal void DoAuthenticationSucceed(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAuthenticationSucceed", "RequestInfo URL: " + RequestInfo.URL);
				}
			}

			if (FOnAuthenticationSucceed != null)
				FOnAuthenticationSucceed(this, RequestInfo, Session);
		}

		/// <summary>
		/// Lets the application veto a password-grant token request. Allow arrives true from the
		/// caller, so with no handler the grant goes ahead.
		/// </summary>
		protected internal void DoOAuth2PasswordGrantTypeRequested(string Login, string Scope, ref bool Allow)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoOAuth2PasswordGrantTypeRequested", "Login: " + Login);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoOAuth2PasswordGrantTypeRequested", "Scope: " + Scope);
				}
			}
			if (FOnOAuth2PasswordGrantTypeRequested != null)
				FOnOAuth2PasswordGrantTypeRequested(this, Login, Scope, ref Allow);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoOAuth2PasswordGrantTypeRequested", "Allow: " + SBUtils.__Global.SBBoolToStr(Allow));
				}
			}
		}

		/// <summary>
		/// Lets the application veto a client-credentials token request for the authenticated
		/// client id. Allow starts true, so it is granted when no handler is set.
		/// </summary>
		protected internal void DoOAuth2ClientCredentialsGrantTypeRequested(string ClientID, string Scope, ref bool Allow)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoOAuth2ClientCredentialsGrantTypeRequested", "ClientID: " + ClientID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoOAuth2ClientCredentialsGrantTypeRequested", "Scope: " + Scope);
				}
			}

			if (FOnOAuth2ClientCredentialsGrantTypeRequested != null)
				FOnOAuth2ClientCredentialsGrantTypeRequested(this, ClientID, Scope, ref Allow);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoOAuth2ClientCredentialsGrantTypeRequested", "Allow: " + SBUtils.__Global.SBBoolToStr(Allow));
				}
			}
		}

		/// <summary>
		/// Removes gzip or deflate coding from body bytes and passes the result to DoData. It
		/// returns how many input bytes were consumed, which the callers use to advance through the
		/// buffer.
		/// </summary>
		protected internal int ProcessContentEncodedData(byte[] InBuffer, int Index, int Size)
		{
			int result = 0;
			byte[] decodedData = null;
			bool streamEnd = false;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessContentEncodedData", "InBuffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessContentEncodedData", InBuffer, Index, Size);
				}
			}

			// With compression, the decoder sets result to the input it consumed. It may return no
			// output when it needs more input, in which case DoData is skipped.
			if ((FCurrentRequestParams.FGZipped) || (FCurrentRequestParams.FDeflated))
			{
				decodedData = FReqCompressedProcessor.DecodeData(InBuffer, Index, Size, ref result, ref streamEnd);
				if ((decodedData == null ? 0 : decodedData.Length) > 0)
				{
					self.DoData(decodedData);
				}
			}
			else
			{

				// Without compression the whole slice counts as consumed. A copy is made only when
				// the slice is not the entire array, so the common whole-buffer case is passed
				// through as is.
				if ((Index == 0) && (Size == (InBuffer == null ? 0 : InBuffer.Length)))
				{
					self.DoData(InBuffer);
				}
				else
				{
					SBUtils.__Global.SetLength(ref decodedData, Size);
					SBUtils.__Global.SBMove(InBuffer, Index, decodedData, 0, Size);
					self.DoData(decodedData);
				}

				result = Size;
			}

			SBUtils.__Global.ReleaseArray(ref decodedData);
			return result;
		}

		/// <summary>
		/// Removes chunked framing, or enforces the Content-Length limit, and returns how many
		/// input bytes were used. Bytes beyond the current body are left for IntDoData to treat as
		/// the start of the next request.
		/// </summary>
		protected internal int ProcessTransferEncodedData(byte[] InBuffer, int Index, int Size)
		{
			int result = 0;
			byte[] chunkData = null;
			int availableBytes;
			bool streamEnd = false;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessTransferEncodedData", "InBuffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessTransferEncodedData", InBuffer, Index, Size);
				}
			}

			// For a chunked body, the decoder's consumed count includes the chunk framing. The
			// payload goes on to content decoding, and the end of the chunk stream completes the
			// request here, because no Content-Length applies.
			if (FCurrentRequestParams.FChunked)
			{
				chunkData = FReqChunkedProcessor.DecodeData(InBuffer, Index, Size, ref result, ref streamEnd);
				if ((chunkData == null ? 0 : chunkData.Length) > 0)
				{
					TElHTTPSServer __with1 = this;

					__with1.ProcessContentEncodedData(chunkData, 0, chunkData == null ? 0 : chunkData.Length);
				}

				if (streamEnd)
				{
					self.DoRequestBodyReceived(FCurrentRequestParams);
					object __tempObject2 = FCurrentRequestParams;
					SBUtils.__Global.FreeAndNil(ref __tempObject2);
					FCurrentRequestParams = (TElHTTPServerRequestParams)(__tempObject2);
					FConnStage = TSBHTTPServerConnStage.csHeader;
				}
			}
			else
			{
				// The take is capped at what the body still needs. With Content-Length 100, 70
				// already received and 50 bytes offered, only 30 are used. A length of -1 means
				// unknown, and all bytes are taken.
				if (FCurrentRequestParams.ContentLength != -1)
					availableBytes = (int)SBUtils.__Global.Min((long)Size, FCurrentRequestParams.ContentLength - FCurrentRequestParams.FContentReceived);
				else
					availableBytes = Size;
				// A body that is already complete consumes nothing. Returning 0 lets IntDoData
				// stop and keep the rest.
				if (availableBytes == 0)
					result = 0;
				else
				{
					result = self.ProcessContentEncodedData(InBuffer, Index, availableBytes);
					// The received counter grows by the consumed count, and IntDoData compares it
					// with ContentLength to detect the end.
					FCurrentRequestParams.FContentReceived = FCurrentRequestParams.FContentReceived + result;
				}
			}

			SBUtils.__Global.ReleaseArray(ref chunkData);
			return result;
		}

		/// <summary>
		/// Dispatches the bytes InBuffer[Index..Index+Size) by connection stage and returns the
		/// number consumed. A return of 0 makes IntDoData keep the bytes for later.
		/// </summary>
		protected internal int ProcessRawData(byte[] InBuffer, int Index, int Size)
		{
			int result;
			int parsePos;
			byte[] tmpBuffer = null;

			TElHTTPSServer self;

			self = this;

			if (FConnStage == TSBHTTPServerConnStage.csHeader)
			{
				// The request object is created on the first header bytes after the previous
				// request was freed.
				if (FCurrentRequestParams == null)
					FCurrentRequestParams = new TElHTTPServerRequestParams();


				// The slice is copied into a fresh array, which is what gets logged and parsed.
				SBUtils.__Global.SetLength(ref tmpBuffer, Size);
				SBUtils.__Global.SBMove(InBuffer, Index, tmpBuffer, 0, Size);

				if (SBDumper.__Global.Dumper != null)
				{
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessRawData", "InBuffer:");
						SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessRawData", tmpBuffer, 0, Size);
					}
				}

				parsePos = self.ParseHeader(tmpBuffer, Index, Size);
				SBUtils.__Global.ReleaseArray(ref tmpBuffer);
				// A positive parse position becomes a consumed count by subtracting Index. Zero or
				// less means the header is not complete yet, so nothing is consumed and the bytes
				// wait in FInBuffer.
				if (parsePos > 0)
					result = parsePos - Index;
				else
					result = 0;
			}
			else
				if (FConnStage == TSBHTTPServerConnStage.csTunnel)
				{
					// In tunnel mode all bytes go straight to DoData without any HTTP processing.
					// A copy is made only when the slice does not cover the whole array.
					if ((Index > 0) || ((InBuffer == null ? 0 : InBuffer.Length) > (Index + Size)))
					{
						SBUtils.__Global.SetLength(ref tmpBuffer, Size);
						SBUtils.__Global.SBMove(InBuffer, Index, tmpBuffer, 0, Size);

						if (SBDumper.__Global.Dumper != null)
						{
							if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessRawData", "InBuffer:");
								SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessRawData", tmpBuffer, 0, Size);
							}
						}
						self.DoData(tmpBuffer);

						SBUtils.__Global.ReleaseArray(ref tmpBuffer);
					}
					else
						self.DoData(InBuffer);
					result = Size;
					return result;
				}
				else
					if (FConnStage == TSBHTTPServerConnStage.csBody)
					{
						result = self.ProcessTransferEncodedData(InBuffer, Index, Size);
					}
					else
						result = 0;

			return result;
		}

		/// <summary>
		/// FServer pulls raw transport bytes through this hook. Written starts at 0, so without an
		/// OnReceive handler no data is read.
		/// </summary>
		protected internal void DoReceive(System.Object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			TElHTTPSServer self;
			self = this;
			Written = 0;
			if (FOnReceive != null)
				FOnReceive(this, ref Buffer, MaxSize, out Written);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoReceive", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoReceive", Buffer, 0, Buffer == null ? 0 : Buffer.Length);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoReceive", "Written: " + SBStrUtils.__Global.IntToStr(Written));
				}
			}
		}

		/// <summary>
		/// Passes the encrypted output from FServer to the OnSend handler, logging it first.
		/// </summary>
		protected internal void DoSend(System.Object Sender, byte[] Buffer)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSend", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSend", Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				}
			}

			if (FOnSend != null)
				FOnSend(this, Buffer);
		}

		/// <summary>
		/// Logs TLS errors, including whether they are fatal and whether the peer reported them,
		/// then raises OnSSLError.
		/// </summary>
		protected internal virtual void DoSSLError(System.Object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSSLError", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSSLError", "Fatal: " + SBUtils.__Global.SBBoolToStr(Fatal));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSSLError", "Remote: " + SBUtils.__Global.SBBoolToStr(Remote));
				}
			}

			if (FOnSSLError != null)
				FOnSSLError(this, ErrorCode, Fatal, Remote);
		}

		protected internal void DoOpenConnection(System.Object Sender)
		{
			if (FOnOpenConnection != null)
				FOnOpenConnection(this);
		}

		protected internal void DoExtensionsReceived(System.Object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disp)
		{
			if (FOnExtensionsReceived != null)
				FOnExtensionsReceived(this, Disp);
		}

		protected internal void DoExtensionsPrepared(System.Object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disp)
		{
			if (FOnExtensionsPrepared != null)
				FOnExtensionsPrepared(this, Disp);
		}

		/// <summary>
		/// Lets the application supply a pre-shared key and cipher suite for a client identity. The
		/// log shows only the key length as asterisks.
		/// </summary>
		protected internal void DoKeyNeeded(System.Object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", "Identity:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", Identity, 0, Identity == null ? 0 : Identity.Length);
				}
			}

			if (FOnKeyNeeded != null)
				FOnKeyNeeded(this, Identity, ref Key, ref CipherSuite);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", "Key: " + new String('*', Key == null ? 0 : Key.Length));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", "CipherSuite: " + SBStrUtils.__Global.IntToStr(CipherSuite));
				}
			}
		}


		protected internal void DoCloseConnection(System.Object Sender, SBUtils.TSBCloseReason CloseReason)
		{
			if (FOnCloseConnection != null)
				FOnCloseConnection(this, CloseReason);
		}

		protected internal void DoRenegotiationStart(System.Object Sender, bool Safe, ref bool Allow)
		{
			if (FOnRenegotiationStart != null)
				FOnRenegotiationStart(this, Safe, ref Allow);
		}

		protected internal void DoCertificateURLs(System.Object Sender, SBSSLCommon.TElClientCertURLsSSLExtension URLs, SBCustomCertStorage.TElMemoryCertStorage Certificates)
		{
			if (FOnCertificateURLs != null)
				FOnCertificateURLs(this, URLs, Certificates);
		}

		protected internal void DoCiphersNegotiated(System.Object Sender)
		{
			if (FOnCiphersNegotiated != null)
				FOnCiphersNegotiated(this);
		}

		/// <summary>
		/// Starts from cvInvalid with reason 0. Without an OnCertificateValidate handler, every
		/// client certificate that reaches here is therefore rejected.
		/// </summary>
		protected internal void DoCertificateValidate(System.Object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = SBX509.TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, Certificate, ref Validity, ref Reason);
		}

		/// <summary>
		/// Returns the handler's result, which says whether SRP parameters were found for the user;
		/// with no handler it returns false.
		/// </summary>
		protected internal bool DoGetSrpDb(System.Object Sender, string UserName, ref byte[] N, ref byte[] G, ref byte[] S, ref byte[] V)
		{
			bool result;
			if (FSRPDbNeeded != null)
				result = FSRPDbNeeded(this, UserName, ref N, ref G, ref S, ref V);
			else
				result = false;

			return result;
		}

		/// <summary>
		/// Accept is set to true before the handler runs, so requests are accepted unless a handler
		/// clears it.
		/// </summary>
		protected internal void DoRequestHeadersReceived(TElHTTPServerRequestParams RequestInfo, ref bool Accept)
		{
			TElHTTPSServer self;
			self = this;
			Accept = true;

			if (FOnRequestHeadersReceived != null)
				FOnRequestHeadersReceived(this, RequestInfo, ref Accept);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (RequestInfo != null)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo CustomMethod: " + RequestInfo.CustomMethod);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo Expects100Continue: " + SBUtils.__Global.SBBoolToStr(RequestInfo.Expects100Continue));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo HTTPVersion: " + SBStrUtils.__Global.IntToStr((int)RequestInfo.HTTPVersion));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo KeepAlive: " + SBUtils.__Global.SBBoolToStr(RequestInfo.KeepAlive));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo Method: " + SBStrUtils.__Global.IntToStr((int)RequestInfo.Method));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo URL: " + RequestInfo.URL);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo Chunked: " + SBUtils.__Global.SBBoolToStr(RequestInfo.Chunked));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo PreferGzip: " + SBUtils.__Global.SBBoolToStr(RequestInfo.PreferGzip));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo AcceptGZip: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptGZip));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo AcceptDeflate: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptDeflate));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo AcceptChunked: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptChunked));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo AcceptIdentity: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptIdentity));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo AuthMethod: " + RequestInfo.AuthMethod);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
						if (RequestInfo.Session != null)
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo SessionID: " + RequestInfo.Session.SessionID);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo Session Username: " + RequestInfo.Session.Username);
						}
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo RequireOAuth2: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireOAuth2));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "RequestInfo SkipAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.SkipAuth));
					}
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestHeadersReceived", "Accept: " + SBUtils.__Global.SBBoolToStr(Accept));
				}
			}
		}

		/// <summary>
		/// Unlike the headers event, Accept keeps the caller's value here, and the handler can only
		/// change it.
		/// </summary>
		protected internal void DoAfterAuthorization(TElHTTPServerRequestParams RequestInfo, ref bool Accept)
		{
			TElHTTPSServer self;
			self = this;

			if (FOnAfterAuthorization != null)
				FOnAfterAuthorization(this, RequestInfo, ref Accept);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (RequestInfo != null)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo CustomMethod: " + RequestInfo.CustomMethod);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo Expects100Continue: " + SBUtils.__Global.SBBoolToStr(RequestInfo.Expects100Continue));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo HTTPVersion: " + SBStrUtils.__Global.IntToStr((int)RequestInfo.HTTPVersion));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo KeepAlive: " + SBUtils.__Global.SBBoolToStr(RequestInfo.KeepAlive));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo Method: " + SBStrUtils.__Global.IntToStr((int)RequestInfo.Method));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo URL: " + RequestInfo.URL);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo Chunked: " + SBUtils.__Global.SBBoolToStr(RequestInfo.Chunked));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo PreferGzip: " + SBUtils.__Global.SBBoolToStr(RequestInfo.PreferGzip));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo AcceptGZip: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptGZip));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo AcceptDeflate: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptDeflate));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo AcceptChunked: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptChunked));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo AcceptIdentity: " + SBUtils.__Global.SBBoolToStr(RequestInfo.AcceptIdentity));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo AuthMethod: " + RequestInfo.AuthMethod);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
						if (RequestInfo.Session != null)
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo SessionID: " + RequestInfo.Session.SessionID);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo Session Username: " + RequestInfo.Session.Username);
						}
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo RequireOAuth2: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireOAuth2));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "RequestInfo SkipAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.SkipAuth));
					}
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoAfterAuthorization", "Accept: " + SBUtils.__Global.SBBoolToStr(Accept));
				}
			}
		}

		/// <summary>
		/// Handles a finished request body. If a session manager exists and the body was collected,
		/// the body is read as form parameters. Without grant_type it is a login-form post.
		/// Otherwise it is an OAuth2 token request (authorization_code, refresh_token, password or
		/// client_credentials), which is answered here with JSON. Login posts that pass without a
		/// redirect, and any body that was not collected, end by raising OnRequestBodyReceived.
		/// </summary>
		protected internal void DoRequestBodyReceived(TElHTTPServerRequestParams RequestInfo)
		{
			TElHTTPSServer self;
			self = this;

			if ((FSessionManager != null) && (FCollectReceivedData))
			{
				if (SBDumper.__Global.Dumper != null)
				{
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoRequestBodyReceived", "CollectedData: " + new String('*', FCollectedData == null ? 0 : FCollectedData.Length));
					}
				}

				SBStringList.TElStringList paramList;
				// The collected bytes become a string, the buffer is released, and collection is
				// switched off, so only this one body is parsed.
				string collectedDataStr = SBUtils.__Global.StringOfBytes(FCollectedData);
				SBUtils.__Global.ReleaseArray(ref FCollectedData);
				FCollectReceivedData = false;
				try
				{
					paramList = new SBStringList.TElStringList();
					try
					{
						TElHTTPUtils.ParseHTTPParameters(collectedDataStr, paramList);
						SBUtils.__Global.ReleaseString(ref collectedDataStr);
						string grantType, username, password, scope;
						bool result;

						grantType = paramList.Value("grant_type");
						// An empty grant_type marks a login-form submission rather than a token
						// request.
						if (SBStrUtils.__Global.StringIsEmpty(grantType))
						{
							// Example with the default limit 3: after three posts AuthAttempts is
							// 3, so the fourth post gets 403 before any credentials are checked.
							if ((FMaxLoginAttempts > 0) && (FCurrentSession.AuthAttempts >= FMaxLoginAttempts))
							{
								self.SendStatusCode(403);
								return;
							}

							// The posted CSRF field must equal the token stored in the session
							// when the login page was built. A mismatch or missing field gives
							// 400.
							if (FUseCSRFAttacksProtection)
							{
								string CSRFToken;
								CSRFToken = paramList.Value(FCSRFFieldName);
								if (!SBStrUtils.__Global.StringEquals(CSRFToken, FCurrentSession.CSRFValue))
								{
									self.SendStatusCode(400);
									return;
								}
							}

							username = paramList.Value(FAuthFormLoginFieldName);
							password = paramList.Value(FAuthFormPasswordFieldName);
							FCurrentRequestParams.Username = username;
							result = false;
							DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism.hamOAuth2, username, password, ref result);
							// The attempt is counted whether or not the credentials were accepted.
							FCurrentSession.AuthAttempts = FCurrentSession.AuthAttempts + 1;
							SBUtils.__Global.ReleaseString(ref password);
							if (result)
							{
								FCurrentSession.Username = username;
								FCurrentSession.Authenticated = true;
								self.DoSessionUpdate(RequestInfo, FCurrentSession);
								self.DoAuthenticationSucceed(RequestInfo, FCurrentSession);

								// After a successful login, a session that remembered a target URL
								// is redirected to it. Otherwise processing continues to the body
								// event.
								if ((self.CurrentSession.RedirectURL != null) && (self.CurrentSession.RedirectURL.Length > 0))
								{
									self.SendRedirectTo(FCurrentSession.RedirectURL);
									return;
								}
							}
							else
							{
								// Rejected credentials get the login page again, and the body
								// event is not raised.
								self.SendAuthRequiredPage();
								return;
							}
						}
						else
						{
							TElHTTPOAuth2ApplicationInfo appInfo;
							TElHTTPSession session;
							string authCode;
							string redirectURL;
							string clientID, clientSecret;
							string refreshToken;
							string cookie;

							if (SBStrUtils.__Global.StringEquals(grantType, "authorization_code"))
							{
								authCode = paramList.Value("code");
								redirectURL = SBEncoding.__Global.URLDecode(paramList.Value("redirect_uri"), false);
								clientID = paramList.Value("client_id");
								clientSecret = paramList.Value("client_secret");

								// The client id must be present, known, and have a matching
								// secret; each failure gets the same JSON invalid_request reply.
								if (SBStrUtils.__Global.StringEquals(clientID, SBStrUtils.__Global.EmptyString))
								{
									self.SendJsonError();
									return;
								}

								appInfo = FApplicationInfoStorage.Find(clientID);
								if (appInfo == null)
								{
									self.SendJsonError();
									return;
								}

								if (!SBStrUtils.__Global.StringEquals(clientSecret, appInfo.ClientSecret))
								{
									self.SendJsonError();
									return;
								}

								// An empty code is not looked up. The code must belong to a
								// session whose code was issued to this same client id.
								session = SBStrUtils.__Global.StringIsEmpty(authCode) ? null : FSessionManager.FindByAuthCode(authCode);
								if ((session == null) || !SBStrUtils.__Global.StringEquals(clientID, session.FAuthCodeClientID))
								{
									self.SendJsonError();
									return;
								}
								// If the session recorded a redirect URI during authorization, the
								// exchange must present exactly the same URI.
								if (((session.RedirectURL == null ? 0 : session.RedirectURL.Length) > 0) && (!SBStrUtils.__Global.StringEquals(redirectURL, session.RedirectURL)))
								{
									self.SendJsonError();
									return;
								}
								// An authorization code is good for one exchange only.
								session.AuthCode = SBStrUtils.__Global.EmptyString;
								// Example: with TokenTTL 3600 the token expires 3,600,000 ms, or
								// one hour, after this exchange. The tokens themselves were
								// created when the code was issued.
								session.TokenExpires = SBUtils.__Global.DateTimeAddMillis(SBUtils.__Global.UTCNow(), self.TokenTTL * 1000);

								self.SendAccessToken(session.AccessToken, session.RefreshToken, FTokenTTL);

								SBUtils.__Global.ReleaseString(ref grantType);
								SBUtils.__Global.ReleaseString(ref authCode);
								SBUtils.__Global.ReleaseString(ref redirectURL);
								SBUtils.__Global.ReleaseString(ref clientID);
								SBUtils.__Global.ReleaseString(ref clientSecret);
							}
							else if (SBStrUtils.__Global.StringEquals(grantType, "refresh_token"))
							{
								// The refresh token selects the session; new access and refresh
								// tokens replace the stored ones, and a new expiry is set.
								refreshToken = paramList.Value("refresh_token");

								session = FSessionManager.FindByRefreshToken(refreshToken);
								if (session == null)
								{
									self.SendJsonError();
									return;
								}

								session.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
								session.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
								session.TokenExpires = SBUtils.__Global.DateTimeAddMillis(SBUtils.__Global.UTCNow(), self.TokenTTL * 1000);

								self.SendAccessToken(session.AccessToken, session.RefreshToken, FTokenTTL);
								SBUtils.__Global.ReleaseString(ref refreshToken);
							}
							else if (SBStrUtils.__Global.StringEquals(grantType, "password"))
							{
								// The user name is used as posted, while the password and scope
								// are URL-decoded first.
								username = paramList.Value("username");
								password = SBEncoding.__Global.URLDecode(paramList.Value("password"), false);
								scope = SBEncoding.__Global.URLDecode(paramList.Value("scope"), false);

								// Client authentication is optional here: with no Authorization
								// header it succeeds, and a header that is present must name a
								// registered client with the right secret.
								if (!self.CheckBasicAuthForOAuth2(out clientID))
								{
									self.SendJsonError();
									return;
								}

								bool allow = true;
								self.DoOAuth2PasswordGrantTypeRequested(username, scope, ref allow);
								if (!allow)
								{
									self.SendJsonError();
									return;
								}

								result = false;
								FCurrentRequestParams.Username = username;
								DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism.hamOAuth2, username, password, ref result);

								if (result)
								{
									// A brand-new authenticated session is created with fresh
									// tokens rather than reusing the current one.
									session = new TElHTTPSession();
									session.Generate(FSessionTTL);
									session.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
									session.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
									session.TokenExpires = SBUtils.__Global.DateTimeAddMillis(SBUtils.__Global.UTCNow(), self.TokenTTL * 1000);
									session.Authenticated = true;

									// Example cookie: "<cookie name>=<session id>; Path=/", with
									// "; Expires=<HTTP date>" added when FSessionTTL is positive.
									cookie = FSessionCookieName + "=" + session.SessionID + "; Path=/";
									if (FSessionTTL > 0)
									{
										string expStr;

										expStr = TElHTTPUtils.DateTimeToHTTPTime(session.Expires);
										cookie = cookie + "; Expires=" + expStr;
										SBUtils.__Global.ReleaseString(ref expStr);
									}

									// The session is stored and made current, and the cookie is
									// queued in FCurrentCookie. The token response sent just below
									// therefore carries Set-Cookie.
									FSessionManager.Add(session);
									FCurrentSession = session;
									FCurrentCookie = cookie;
									self.DoSessionCreate(FCurrentRequestParams, FCurrentSession, cookie);

									self.SendAccessToken(session.AccessToken, session.RefreshToken, FTokenTTL);
								}
								else
								{
									self.SendJsonError();
								}

								SBUtils.__Global.ReleaseString(ref username);
								SBUtils.__Global.ReleaseString(ref scope);
								SBUtils.__Global.ReleaseString(ref password);
								SBUtils.__Global.ReleaseString(ref clientID);
							}
							else if (SBStrUtils.__Global.StringEquals(grantType, "client_credentials"))
							{
								scope = SBEncoding.__Global.URLDecode(paramList.Value("scope"), false);

								// Unlike the password grant, this grant requires an Authorization
								// header and a successful client check.
								if (SBStrUtils.__Global.StringIsEmpty(FCurrentRequestParams.Authorization) || !self.CheckBasicAuthForOAuth2(out clientID))
								{
									self.SendJsonError();
									return;
								}

								bool allow = true;
								self.DoOAuth2ClientCredentialsGrantTypeRequested(clientID, scope, ref allow);
								if (!allow)
								{
									self.SendJsonError();
									return;
								}

								session = new TElHTTPSession();
								session.Generate(FSessionTTL);
								session.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
								session.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
								session.TokenExpires = SBUtils.__Global.DateTimeAddMillis(SBUtils.__Global.UTCNow(), self.TokenTTL * 1000);
								session.Authenticated = true;

								cookie = FSessionCookieName + "=" + session.SessionID + "; Path=/";
								if (FSessionTTL > 0)
								{
									string expStr;

									expStr = TElHTTPUtils.DateTimeToHTTPTime(session.Expires);
									cookie = cookie + "; Expires=" + expStr;
									SBUtils.__Global.ReleaseString(ref expStr);
								}

								FSessionManager.Add(session);
								FCurrentSession = session;
								FCurrentCookie = cookie;
								self.DoSessionCreate(FCurrentRequestParams, FCurrentSession, cookie);

								self.SendAccessToken(session.AccessToken, session.RefreshToken, FTokenTTL);

								SBUtils.__Global.ReleaseString(ref scope);
								SBUtils.__Global.ReleaseString(ref clientID);
							}
							else
							{
								self.SendJsonError();
								return;
							}
							// Every token request ends here, so OnRequestBodyReceived is not
							// raised for token-endpoint bodies.
							return;
						}
					}
					finally
					{
						object __tempObject4 = paramList;
						SBUtils.__Global.FreeAndNil(ref __tempObject4);
						paramList = (SBStringList.TElStringList)(__tempObject4);

					}
				}
				catch (System.Exception E)
				{
					// DefaultExceptionHandler decides whether the error propagates. If it is
					// swallowed, execution continues to the body event below.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) throw;
				}
			}


			// The body event needs both a handler and FFireOnBodyEvent, which SendAuthRequiredPage
			// clears.
			if ((FFireOnBodyEvent) && (FOnRequestBodyReceived != null))
				FOnRequestBodyReceived(this, RequestInfo);
		}

		/// <summary>
		/// Raises OnBeforeWebSocketServerUsed with FWSServer, which may be null, so the application
		/// can adjust it before use.
		/// </summary>
		protected internal void DoBeforeWebSocketServerUsed()
		{
			if (FOnBeforeWebSocketServerUsed != null)
				FOnBeforeWebSocketServerUsed(this, FWSServer);
		}

		protected internal void DoWebSocketConnectionEstablished()
		{
			if (FOnWebSocketConnectionEstablished != null)
				FOnWebSocketConnectionEstablished(this, FWSServer);
		}

		/// <summary>
		/// Tests whether the request is a WebSocket opening handshake as RFC 6455 defines it: GET
		/// over HTTP/1.1 with a Host, Upgrade naming websocket, Connection naming upgrade, a
		/// non-empty Sec-WebSocket-Key and Sec-WebSocket-Version 13.
		/// </summary>
		protected internal bool CheckIfWebSocketRequest(TElHTTPServerRequestParams RequestInfo)
		{
			bool result;
			string upgrade;
			string conn;
			TElHTTPSServer self;

			self = this;

			upgrade = TElHTTPUtils.GetHeaderByName(RequestInfo.CustomHeaders, "Upgrade");
			conn = RequestInfo.Connection;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckIfWebSocketRequest", "Upgrade: " + upgrade);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckIfWebSocketRequest", "Connection: " + conn);
				}
			}

			// The Upgrade and Connection checks are case-insensitive substring tests, so
			// "keep-alive, Upgrade" passes. The version must be exactly "13".
			result = ((RequestInfo.Method == TSBHTTPMethod.hmGet) && (RequestInfo.HTTPVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP11) &&
				(!String.IsNullOrEmpty(RequestInfo.Host)) && (upgrade.ToUpper().IndexOf("WEBSOCKET") >= 0) && (conn.ToUpper().IndexOf("UPGRADE") >= 0) &&
				(!SBStrUtils.__Global.StringEquals(TElHTTPUtils.GetHeaderByName(RequestInfo.CustomHeaders, "Sec-WebSocket-Key"), "")) &&
				(SBStrUtils.__Global.StringEquals(TElHTTPUtils.GetHeaderByName(RequestInfo.CustomHeaders, "Sec-WebSocket-Version"), "13")));

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckIfWebSocketRequest", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// These accessors hold no state of their own; each reads or writes the matching field of
		/// FServer, so changes take effect on the TLS engine directly.
		/// </summary>
		protected internal bool GetSSLMode()
		{
			bool result;

			result = FServer.Enabled;

			return result;
		}

		protected internal void SetSSLMode(bool Value)
		{
			FServer.Enabled = Value;
		}

		protected internal short GetSSLVersions()
		{
			short result;

			result = FServer.Versions;

			return result;
		}

		protected internal void SetSSLVersions(short Value)
		{
			FServer.Versions = Value;
		}

		protected internal bool GetClientAuthentication()
		{
			bool result;

			result = FServer.ClientAuthentication;

			return result;
		}

		protected internal void SetClientAuthentication(bool Value)
		{
			FServer.ClientAuthentication = Value;
		}

		protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FServer.CertStorage = Value;
		}

		protected internal void SetSSLSessionPool(SBSessionPool.TElSessionPool Value)
		{
			FServer.SessionPool = Value;
		}

		protected internal void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FServer.ClientCertStorage = Value;
		}

		protected internal SBSSLServer.TSBAuthenticationLevel GetAuthenticationLevel()
		{
			SBSSLServer.TSBAuthenticationLevel result;

			result = FServer.AuthenticationLevel;

			return result;
		}

		protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
		{
			SBCustomCertStorage.TElCustomCertStorage result;

			result = FServer.CertStorage;

			return result;
		}

		protected internal SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage()
		{
			SBCustomCertStorage.TElCustomCertStorage result;

			result = FServer.ClientCertStorage;

			return result;
		}

		protected internal bool GetForceCertificateChain()
		{
			bool result;

			result = FServer.ForceCertificateChain;

			return result;
		}

		protected internal SBSSLCommon.TElServerSSLExtensions GetSSLExtensions()
		{
			SBSSLCommon.TElServerSSLExtensions result;

			result = FServer.Extensions;

			return result;
		}

		protected internal SBSSLCommon.TElCustomSSLExtensions GetSSLPeerExtensions()
		{
			SBSSLCommon.TElCustomSSLExtensions result;

			result = FServer.PeerExtensions;

			return result;
		}

		protected internal SBSessionPool.TElSessionPool GetSSLSessionPool()
		{
			SBSessionPool.TElSessionPool result;

			result = FServer.SessionPool;

			return result;
		}

		protected internal void SetAuthenticationLevel(SBSSLServer.TSBAuthenticationLevel Value)
		{
		  FServer.AuthenticationLevel = Value;
		}

		protected internal void SetForceCertificateChain(bool Value)
		{
		  FServer.ForceCertificateChain = Value;
		}

		protected internal SBSRP.TElSRPCredentialStore GetSRPCredentialStore()
		{
			SBSRP.TElSRPCredentialStore result;

			result = FServer.SRPCredentialStore;

			return result;
		}

		protected internal void SetSRPCredentialStore(SBSRP.TElSRPCredentialStore Value)
		{
		  FServer.SRPCredentialStore = Value;
		}

		/// <summary>
		/// Prepares for a new connection: header stage, empty stash, and request decoders reset.
		/// Open calls it before opening FServer.
		/// </summary>
		protected internal void InitializeFields()
		{
			TElHTTPSServer self;

			self = this;

			FConnStage = TSBHTTPServerConnStage.csHeader;
			SBUtils.__Global.SetLength(ref FInBuffer, 0);
			self.InitializeRequestFields();
		}

		/// <summary>
		/// Initialize(false) puts both request processors into decode mode; the response processors
		/// are reset with true in ComposeResponseHeader.
		/// </summary>
		protected internal void InitializeRequestFields()
		{
			FReqChunkedProcessor.Initialize(false);
			FReqCompressedProcessor.Initialize(false);
		}

		/// <summary>
		/// Reads Accept-Encoding into the request's accept flags. Example: "gzip;q=0, deflate"
		/// gives AcceptGZip false, PreferGzip true because gzip is listed first, AcceptDeflate
		/// true, and so AcceptCompression true.
		/// </summary>
		protected internal void ParseHeaderAcceptEncoding(string HeaderValue)
		{
			TElStringTokenizer tkElements;
			TElStringList tknElements;
			string encoding;
			string parameters;
			int I;
			int J;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderAcceptEncoding", "HeaderValue: " + HeaderValue);
				}
			}

			tkElements = new TElStringTokenizer();
			try
			{
				tkElements.ReturnEmptyTokens = false;
				tkElements.Delimiters = ",";
				tkElements.SourceString = HeaderValue;
				tkElements.TrimSpaces = true;
				tknElements = tkElements.GetAll();
				try
				{
					for (J = 0; J <= tknElements.Count - 1; ++J)
					{
						encoding = tknElements[J];
						parameters = "";
						// Parameters are split off only when ';' comes after at least one
						// character; the parameter text and the name are trimmed and upper-cased
						// before comparing.
						I = SBStrUtils.__Global.StringIndexOf(encoding, ';');
						if (I > 0)
						{
							parameters = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(encoding, I + 1)));
							encoding = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(encoding, 0, I)));
						}
						else
							encoding = SBStrUtils.__Global.StringToUpper(encoding);

						// Only the exact parameter text "q=0", compared after upper-casing, turns
						// an encoding off; any other parameter leaves it accepted.
						if (encoding == "GZIP")
						{
							FCurrentRequestParams.FAcceptGZip = parameters != "Q=0";
							// Gzip counts as preferred only when it is the first listed element,
							// and SendResponseHeaders uses that to choose gzip when deflate is
							// also accepted.
							if (J == 0)
							{
								FCurrentRequestParams.FPreferGzip = true;
							}
						}
						else if (encoding == "DEFLATE")
						{
							FCurrentRequestParams.FAcceptDeflate = parameters != "Q=0";
						}
						else if (encoding == "IDENTITY")
						{
							FCurrentRequestParams.FAcceptIdentity = parameters != "Q=0";
						}

						SBUtils.__Global.ReleaseString(ref parameters);
					}

					// Compression is offered when either gzip or deflate is acceptable; identity
					// plays no part in this flag.
					FCurrentRequestParams.FAcceptCompression = (FCurrentRequestParams.FAcceptGZip) || (FCurrentRequestParams.FAcceptDeflate);
				}
				finally
				{
					object __tempObject10 = tknElements;
					SBUtils.__Global.FreeAndNil(ref __tempObject10);
					tknElements = (TElStringList)(__tempObject10);

				}
			}
			finally
			{
				object __tempObject11 = tkElements;
				SBUtils.__Global.FreeAndNil(ref __tempObject11);
				tkElements = (TElStringTokenizer)(__tempObject11);
				parameters = "";
				encoding = "";
			}
		}

		/// <summary>
		/// Sets one request flag per Transfer-Encoding element: chunked, gzip, deflate or identity.
		/// Any other token, compared upper-cased as a whole, sets the invalid-encoding flag
		/// instead.
		/// </summary>
		protected internal void ParseHeaderTransferEncoding(string HeaderValue)
		{
			TElStringTokenizer tkEncodings;
			TElStringList tknEncodings;
			string encoding;
			int I;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderTransferEncoding", "HeaderValue: " + HeaderValue);
				}
			}
			tkEncodings = new TElStringTokenizer();
			try
			{
				tkEncodings.ReturnEmptyTokens = false;
				tkEncodings.Delimiters = ",";
				tkEncodings.SourceString = HeaderValue;
				tkEncodings.TrimSpaces = true;
				tknEncodings = tkEncodings.GetAll();
				try
				{
					for (I = 0; I <= tknEncodings.Count - 1; ++I)
					{
						encoding = tknEncodings[I].ToUpper();
						if (encoding == "CHUNKED")
						{
							FCurrentRequestParams.FChunked = true;
						}
						else if (encoding == "GZIP")
						{
							FCurrentRequestParams.FGZipped = true;
						}
						else if (encoding == "DEFLATE")
						{
							FCurrentRequestParams.FDeflated = true;
						}
						else if (encoding == "IDENTITY")
						{
							FCurrentRequestParams.FIdentity = true;
						}
						else
							FCurrentRequestParams.FInvalidTransferEnc = true;
					}
				}
				finally
				{
					object __tempObject12 = tknEncodings;
					SBUtils.__Global.FreeAndNil(ref __tempObject12);
					tknEncodings = (TElStringList)(__tempObject12);

				}
			}
			finally
			{
				object __tempObject13 = tkEncodings;
				SBUtils.__Global.FreeAndNil(ref __tempObject13);
				tkEncodings = (TElStringTokenizer)(__tempObject13);
				encoding = "";
			}
		}

		/// <summary>
		/// Fills AcceptRanges from a "bytes=" Range header, using -2 for a missing bound. Example:
		/// "bytes=0-99, 200-, -500" gives count 3: start 0 and end 99, then start 200 with no end,
		/// then no start and end 500. It returns false when a number cannot be converted.
		/// </summary>
		protected internal bool ParseHeaderRange(string RangeValue)
		{
			bool result;
			TElStringTokenizer tkRanges;
			TElStringList tknRanges;
			string range = null;
			int I;
			int minusPos;
			long rangeStart;
			long rangeEnd;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderRange", "RangeValue: " + RangeValue);
				}
			}

			try
			{

				RangeValue = SBStrUtils.__Global.StringToUpper(RangeValue);
				if (SBStrUtils.__Global.StringStartsWith(RangeValue, "BYTES="))
				{
					tkRanges = new TElStringTokenizer();
					try
					{
						tkRanges.ReturnEmptyTokens = false;
						tkRanges.Delimiters = ",";
						tkRanges.SourceString = SBStrUtils.__Global.StringSubstring(RangeValue, 6);
						tkRanges.TrimSpaces = true;
						tknRanges = tkRanges.GetAll();

						try
						{
							// The count is set to the number of tokens before parsing, so a token
							// without '-' is skipped but still keeps its slot.
							FCurrentRequestParams.AcceptRanges.RangeCount = tknRanges.Count;
							for (I = 0; I <= tknRanges.Count - 1; ++I)
							{
								range = tknRanges[I];
								minusPos = SBStrUtils.__Global.StringIndexOf(range, '-');
								if (minusPos < 0)
									continue;
								rangeStart = -2;
								rangeEnd = -2;
								if (minusPos > 0)
									rangeStart = Convert.ToInt64(range.Substring(0, minusPos));
								if (minusPos < (range == null ? 0 : range.Length) - 1)
									rangeEnd = Convert.ToInt64(range.Substring(minusPos + 1, range.Length - minusPos - 1));
								FCurrentRequestParams.AcceptRanges.set_RangeStart(I, rangeStart);
								FCurrentRequestParams.AcceptRanges[I] =  rangeEnd ;
							}
						}
						finally
						{
							object __tempObject2 = tknRanges;
							SBUtils.__Global.FreeAndNil(ref __tempObject2);
							tknRanges = (TElStringList)(__tempObject2);
						}
					}
					finally
					{
						object __tempObject3 = tkRanges;
						SBUtils.__Global.FreeAndNil(ref __tempObject3);
						tkRanges = (TElStringTokenizer)(__tempObject3);
						SBUtils.__Global.ReleaseString(ref range);
					}
				}
				// A header that does not start with "BYTES=" is accepted with nothing recorded.
				result = true;
			}
			catch (System.Exception E)
			{
				// Conversion errors go to DefaultExceptionHandler. If it does not rethrow, the
				// result is false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) throw;
				result = false;
			}

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderRange", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Reads "bytes start-end/size" from a Content-Range header. Example: "bytes 0-99/1000"
		/// splits on '-' and '/' into 0, 99 and 1000; a size of "*" is stored as -2. Fewer than
		/// three parts, or a bad number, gives false.
		/// </summary>
		protected internal bool ParseHeaderContentRange(string RangeValue)
		{
			bool result;
			TElStringTokenizer tkRange;
			TElStringList tknRange;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderContentRange", "RangeValue: " + RangeValue);
				}
			}

			result = false;
			RangeValue = RangeValue.ToUpper();
			if (SBStrUtils.__Global.StringStartsWith(RangeValue, "BYTES "))
			{
				tkRange = new TElStringTokenizer();
				try
				{
					tkRange.SourceString = SBStrUtils.__Global.StringSubstring(RangeValue, 6);
					tkRange.ReturnEmptyTokens = false;
					tkRange.Delimiters = "-/";
					tknRange = tkRange.GetAll();
					try
					{
						if (tknRange.Count < 3)
						{
							result = false;
						}
						else
						{
							try
							{
								FCurrentRequestParams.ContentRangeStart = Convert.ToInt64(tknRange[0]);
								FCurrentRequestParams.ContentRangeEnd = Convert.ToInt64(tknRange[1]);
								if (tknRange[2] == "*")
									FCurrentRequestParams.ContentRangeFullSize = -2;
								else
									FCurrentRequestParams.ContentRangeFullSize = Convert.ToInt64(tknRange[2]);
								result = true;
							}
							catch (System.Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) throw;
								result = false;
							}
						}
					}
					finally
					{
						object __tempObject4 = tknRange;
						SBUtils.__Global.FreeAndNil(ref __tempObject4);
						tknRange = (TElStringList)(__tempObject4);

					}
				}
				finally
				{
					object __tempObject5 = tkRange;
					SBUtils.__Global.FreeAndNil(ref __tempObject5);
					tkRange = (TElStringTokenizer)(__tempObject5);

				}
			}

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderContentRange", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the Cookie header at ';' into the request's Cookies list, trimming spaces;
		/// ExtractSessionID later splits those pieces again.
		/// </summary>
		protected internal void ParseHeaderCookie(string HeaderValue)
		{
			TElStringTokenizer tkCookies;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseHeaderCookie", "HeaderValue: " + HeaderValue);
				}
			}

			tkCookies = new TElStringTokenizer();
			try
			{
				tkCookies.ReturnEmptyTokens = false;
				tkCookies.Delimiters = ";";
				tkCookies.SourceString = HeaderValue;
				tkCookies.TrimSpaces = true;
				tkCookies.GetAll(FCurrentRequestParams.Cookies);
			}
			finally
			{
				object __tempObject34 = tkCookies;
				SBUtils.__Global.FreeAndNil(ref __tempObject34);
				tkCookies = (TElStringTokenizer)(__tempObject34);

			}
		}

		/// <summary>
		/// Splits raw header bytes at each occurrence of Delimiter into CustomHeaders. Example: "A:
		/// 1&lt;CRLF&gt;B: 2" with CRLF gives "A: 1" and "B: 2". The text after the last delimiter
		/// is always added, even if it is empty.
		/// </summary>
		protected internal void SplitHeaders(byte[] Headers, byte[] Delimiter)
		{
			FCurrentRequestParams.CustomHeaders.Clear();
			int HeadersSize = Headers == null ? 0 : Headers.Length;
			int DelimiterSize = Delimiter == null ? 0 : Delimiter.Length;
			int I, J;
			I = 0;
			String tempStr;

			do
			{
				J = I;
				I = SBStrUtils.__Global.SBPos(Delimiter, Headers, I);
				if (I == -1)
					tempStr = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Headers, J, HeadersSize - J));
				else
				{
					tempStr = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Headers, J, I - J));
					I = I + DelimiterSize;
				}

				FCurrentRequestParams.CustomHeaders.Add(tempStr);

			}
			while (I != -1);
			SBUtils.__Global.ReleaseString(ref tempStr);
		}

		/// <summary>
		/// Builds the response header bytes. It writes the status line, the connection, date,
		/// length, coding and range headers, then cookies and custom headers, and lets
		/// OnPreparedHeaders edit the list. Each line is encoded as UTF-8 followed by CRLF, and an
		/// empty line ends the header.
		/// </summary>
		protected internal byte[] ComposeResponseHeader(TElHTTPServerResponseParams ResponseParameters)
		{
			byte[] result;
			TElStringList header;
			string cookie = "";
			string reasonPhrase;
			string range;
			int I;
			int J;

			TElHTTPSServer self;

			self = this;

			header = new TElStringList();
			try
			{
				int code;
				string codeStr;

				reasonPhrase = ResponseParameters.ReasonPhrase;

				// An empty reason phrase is replaced by the default phrase for the status code.
				if ((reasonPhrase == null ? 0 : reasonPhrase.Length) == 0)
					reasonPhrase = __Global.GetDefaultReasonPhrase(ResponseParameters.StatusCode);

				code = ResponseParameters.StatusCode;
				codeStr = code.ToString();
				// The version comes from the request, copied by SendResponseHeaders, so an
				// HTTP/1.0 client gets an HTTP/1.0 status line.
				header.Add(SBHTTPSConstants.__Global.HTTPVersionStrings[(int)ResponseParameters.FHTTPVersion] + " " + codeStr + " " + reasonPhrase);

				// A WebSocket reply announces the upgrade. Otherwise it is keep-alive, or an
				// explicit close for anything newer than HTTP/1.0, where closing is already the
				// default.
				if (ResponseParameters.WebSocketResponse)
				{
					header.Add("Connection: Upgrade");
					header.Add("Upgrade: websocket");
				}
				else if (ResponseParameters.FRealKeepAlive)
				{
					header.Add("Connection: keep-alive");
				}
				else if (ResponseParameters.FHTTPVersion != SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
				{
					header.Add("Connection: close");
				}

				if ((ResponseParameters.Location == null ? 0 : ResponseParameters.Location.Length) > 0)
				{
					header.Add("Location: " + ResponseParameters.Location);
				}

				if ((ResponseParameters.Server == null ? 0 : ResponseParameters.Server.Length) > 0)
				{
					header.Add("Server: " + ResponseParameters.Server);
				}

				// A DateTime of 0 means "not set", and the header is left out.
				if (ResponseParameters.Date != new DateTime(0))
				{
					header.Add("Date: " + TElHTTPUtils.DateTimeToHTTPTime(ResponseParameters.Date));
				}

				if (ResponseParameters.LastModified != new DateTime(0))
				{
					header.Add("Last-Modified: " + TElHTTPUtils.DateTimeToHTTPTime(ResponseParameters.LastModified));
				}

				if (ResponseParameters.Expires != new DateTime(0))
				{
					header.Add("Expires: " + TElHTTPUtils.DateTimeToHTTPTime(ResponseParameters.Expires));
				}

				if ((ResponseParameters.ContentType == null ? 0 : ResponseParameters.ContentType.Length) > 0)
				{
					header.Add("Content-Type: " + ResponseParameters.ContentType);
				}

				// Content-Length is omitted for chunked replies, since the chunk framing marks the
				// end instead.
				if ((ResponseParameters.ContentLength >= 0) && (!ResponseParameters.FRealChunked))
				{
					header.Add("Content-Length: " + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentLength));
				}

				if (ResponseParameters.AcceptRanges)
				{
					header.Add("Accept-Ranges: bytes");
				}
				else
				{
					header.Add("Accept-Ranges: none");
				}

				if (ResponseParameters.FRealChunked)
				{
					header.Add("Transfer-Encoding: chunked");
				}

				if (ResponseParameters.FRealCompressed)
				{
					// When both codings are accepted, PreferGzip decides; otherwise gzip is used
					// if accepted and deflate if not. For example, gzip and deflate both accepted
					// with PreferGzip false gives "Content-Encoding: deflate".
					if (ResponseParameters.FGZipped && ResponseParameters.FDeflated ? ResponseParameters.FPreferGzip : ResponseParameters.FGZipped)
					{
						header.Add("Content-Encoding: gzip");
					}
					else
					{
						header.Add("Content-Encoding: deflate");
					}
				}

				if ((ResponseParameters.ContentRangeStart >= 0) && (ResponseParameters.ContentRangeEnd > 0))
				{
					range = "Content-Range: bytes " + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentRangeStart) + "-" + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentRangeEnd) + "/";
					if (ResponseParameters.ContentRangeFullSize == -1)
						range = range + "*";
					else
						range = range + SBStrUtils.__Global.IntToStr(ResponseParameters.ContentRangeFullSize);
					header.Add(range);
				}

				cookie = self.GetResponseCookies();
				if ((cookie == null ? 0 : cookie.Length) > 0)
				{
					// Cookies go directly after the status line, at index 1. The one entry may
					// hold several Set-Cookie lines joined with CRLF.
					header.Insert(1, cookie);
				}

				for (I = 0; I <= ResponseParameters.CustomHeaders.Count - 1; ++I)
				{
					header.Add(ResponseParameters.CustomHeaders[I]);
				}

				// The handler sees the complete list and can change it. Its exceptions go to
				// DefaultExceptionHandler rather than aborting the response outright.
				if (FOnPreparedHeaders != null)
				{
					try
					{
						FOnPreparedHeaders(this, header);
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID)) throw;
					}
				}

				result = SBUtils.__Global.EmptyArray();
				for (J = 0; J <= header.Count - 1; ++J)
				{
					result = SBUtils.__Global.SBConcatArrays(result, SBStrUtils.__Global.StrToUTF8(header[J]), (byte[])SBConstants.__Global.CRLFByteArray);
				}

				result = SBUtils.__Global.SBConcatArrays(result, (byte[])SBConstants.__Global.CRLFByteArray);
			}
			finally
			{
				object __tempObject9 = header;
				SBUtils.__Global.FreeAndNil(ref __tempObject9);
				header = (TElStringList)(__tempObject9);
				range = "";
			}

			// The response encoders are reset only after the header is built. SendResponseHeaders
			// sets the gzip or deflate choice afterwards, so this reset must come first.
			FRespCompressedProcessor.Initialize(true);
			FRespChunkedProcessor.Initialize(true);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ComposeResponseHeader", "Result:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ComposeResponseHeader", result, 0, result == null ? 0 : result.Length);
				}
			}

			return result;
		}

		/// <summary>
		/// Joins the response's cookies into Set-Cookie lines separated by CRLF. On a connection
		/// without TLS, a cookie whose text contains "secure" in any letter case is skipped; for
		/// example "id=1; Secure" is not sent over plain HTTP.
		/// </summary>
		protected internal string GetResponseCookies()
		{
			string result;

			int I;

			StringBuilder responseBuilder;

			TElHTTPSServer self;

			self = this;

			if (FCurrentResponseParams.Cookies.Count > 0)
			{
				responseBuilder = new StringBuilder();

				for (I = 0; I <= FCurrentResponseParams.Cookies.Count - 1; ++I)
				{
					if ((!self.SSLMode) && (FCurrentResponseParams.Cookies[I].ToLower().IndexOf("secure") >= 0))
						continue;
					if (responseBuilder.Length > 0)
						responseBuilder.Append("\r\n");
					responseBuilder.Append("Set-Cookie: ");
					responseBuilder.Append(FCurrentResponseParams.Cookies[I]);
				}

				result = responseBuilder.ToString();
			}
			else
				result = "";

			responseBuilder = null;


			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "GetResponseCookies", "Result: " + result);
				}
			}
			return result;
		}

		/// <summary>
		/// Sends a bodiless 401 carrying the enabled challenges, then either closes the connection
		/// or switches to the body stage so the unread request body is consumed before the next
		/// request. Stale is passed through to the Digest challenge.
		/// </summary>
		protected internal void SendAuthRequired(bool Stale)
		{
			TElHTTPServerResponseParams Response;
			object __tempObject5;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendAuthRequired", "Stale: " + SBUtils.__Global.SBBoolToStr(Stale));
				}
			}
			if (SBStrUtils.__Global.StringIsEmpty(self.AuthRealm))
				throw new EElHTTPSServerError(100358, "Unable to authorize the user: AuthRealm property value not set");
			Response = new TElHTTPServerResponseParams();
			try
			{
				Response.StatusCode = 401;
				Response.ReasonPhrase = __Global.GetDefaultReasonPhrase(401);
				Response.ContentLength = 0;
				Response.UseChunkedTransfer = false;
				// A request carrying a body forces a close when FCloseConnectionOnUnauthorizedData
				// is set; otherwise keep-alive follows the request and FAllowKeepAlive.
				if ((FCloseConnectionOnUnauthorizedData) && ((FCurrentRequestParams.ContentLength > 0) || (FCurrentRequestParams.Chunked)))
				{
					Response.UseKeepAlive = false;
				}
				else
				{
					Response.UseKeepAlive = (FCurrentRequestParams.KeepAlive) && (FAllowKeepAlive);
				}
				self.AddAuthHeaders(Response.CustomHeaders, Stale);
			}
			catch (Exception )
			{
				__tempObject5 = Response;
				SBUtils.__Global.FreeAndNil(ref __tempObject5);
				Response = (TElHTTPServerResponseParams)(__tempObject5);

				throw ;
			}

			self.SendResponseHeaders(FCurrentRequestParams, Response);
			self.ResponseComplete();
			// Closing also frees the request, so FCurrentRequestParams is null afterwards.
			if (!Response.UseKeepAlive)
			{
				Close(true);
				__tempObject5 = FCurrentRequestParams;
				SBUtils.__Global.FreeAndNil(ref __tempObject5);
				FCurrentRequestParams = (TElHTTPServerRequestParams)(__tempObject5);

			}
			else
			{
				// Staying open means draining the rest of this request. With an unknown length and
				// no chunking it counts as empty, so IntDoData completes it at once.
				FConnStage = TSBHTTPServerConnStage.csBody;
				if ((FCurrentRequestParams.ContentLength < 0) && (!FCurrentRequestParams.Chunked))
					FCurrentRequestParams.ContentLength = 0;
			}
		}

		/// <summary>
		/// Checks that a Digest nonce is not older than FAuthDigestExpire seconds, using the Base64
		/// time at its start. Example: a nonce issued at 12:00:00 with a limit of 300 is valid
		/// until 12:05:00; after that a stale challenge is sent and false is returned.
		/// </summary>
		protected internal bool ValidateDigestNonce(string Nonce)
		{
			bool result;
			string nonceData;
			DateTime nonceTime;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ValidateDigestNonce", "Nonce: " + Nonce);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ValidateDigestNonce", "AuthDigestExpire: " + SBStrUtils.__Global.IntToStr(FAuthDigestExpire));
				}
			}
			if (FAuthDigestExpire > 0)
			{
				result = true;
				try
				{
					// The first 20 characters are taken as the Base64 timestamp that
					// AddAuthHeaders put at the front of the nonce.
					nonceData = SBStrUtils.__Global.StringSubstring(Nonce, 0, 20);
					nonceData = SBEncoding.__Global.Base64DecodeString(nonceData);
					nonceTime = SBUtils.__Global.UTCTimeToDateTime(nonceData, false );
					nonceTime = SBUtils.__Global.DateTimeAddSeconds(nonceTime, FAuthDigestExpire);
					SBUtils.__Global.ReleaseString(ref nonceData);
					if (SBUtils.__Global.DateTimeCompare(nonceTime, SBUtils.__Global.DateTimeUtcNow()) < 0)
						result = false;
				}
				catch (System.Exception E)
				{
					if (SBDumper.__Global.Dumper != null)
					{
						if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ValidateDigestNonce", E);
						}
					}
					// A nonce whose timestamp cannot be decoded is treated like an expired one and
					// gets the stale challenge.
					result = false;
				}
				if (!result)
				{
					self.SendAuthRequired(true);
				}
			}
			else
				result = true;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ValidateDigestNonce", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the status code with an empty body; the result is false when the connection was
		/// closed.
		/// </summary>
		protected internal bool SendStatusCode(int StatusCode)
		{
			bool result;
			TElHTTPSServer self;
			self = this;

			result = self.SendPageWithStatusCode(StatusCode, SBUtils.__Global.EmptyArray());
			return result;
		}

		/// <summary>
		/// Shorthand for a page with no redirect, content type, OAuth2 error or state.
		/// </summary>
		protected internal bool SendPageWithStatusCode(int StatusCode, byte[] Content)
		{
			bool result;
			TElHTTPSServer self;
			self = this;

			result = self.SendPageWithStatusCode(StatusCode, Content, "", "", "", "", TSBOAUTH2ErrorReportType.oerNone);
			return result;
		}

		/// <summary>
		/// Sends a complete response with optional body, Location and OAuth2 error, then decides
		/// between closing and draining the request body. It returns false when the connection was
		/// closed and true when it stays open.
		/// </summary>
		protected internal bool SendPageWithStatusCode(int StatusCode, byte[] Content, string RedirectURL, string ContentType, string Error, string State, TSBOAUTH2ErrorReportType ErrorType)
		{
			bool result;
			TElHTTPServerResponseParams response;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "StatusCode: " + SBStrUtils.__Global.IntToStr(StatusCode));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "Content:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", Content, 0, Content == null ? 0 : Content.Length);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "RedirectURL: " + RedirectURL);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "ContentType: " + ContentType);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "Error: " + Error);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "State: " + State);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "ErrorType: " + SBStrUtils.__Global.IntToStr((int)ErrorType));
				}
			}
			result = true;
			response = new TElHTTPServerResponseParams();
			response.StatusCode = StatusCode;
			response.ReasonPhrase = __Global.GetDefaultReasonPhrase(StatusCode);
			response.ContentLength =  Content == null ? 0 : Content.Length;
			response.UseChunkedTransfer = false;
			response.ContentType = ContentType;
			response.Location = RedirectURL;

			// JSON replies get no-store and no-cache headers, as token and error responses must
			// not be cached.
			if (SBStrUtils.__Global.StringIndexOf(ContentType, "application/json") >= 0)
			{
				response.CustomHeaders.Add("Cache-Control: no-store");
				response.CustomHeaders.Add("Pragma: no-cache");
			}

			// Errors are added to the Location only when both a redirect URL and an error are
			// given. Example: Location "/cb?x=1", error invalid_scope and state s1 with oerParam
			// give "/cb?x=1&error=invalid_scope&state=s1"; oerFragment gives
			// "/cb?x=1#error=invalid_scope".
			if ((RedirectURL == null ? 0 : RedirectURL.Length) > 0 && (Error == null ? 0 : Error.Length) > 0)
			{
				if (ErrorType == TSBOAUTH2ErrorReportType.oerParam)
				{
					response.Location = response.Location + "&error=" +  Error;
					if ((State == null ? 0 : State.Length) > 0)
						response.Location = response.Location + "&state=" + State;
				}
				else if (ErrorType == TSBOAUTH2ErrorReportType.oerFragment)
					response.Location = response.Location + "#error=" + Error;
			}

			// A pending session cookie is attached to this response and then cleared, so it is
			// sent once.
			if (((FCurrentCookie == null ? 0 : FCurrentCookie.Length) > 0))
			{
				response.Cookies.Add(FCurrentCookie);
				SBUtils.__Global.ReleaseString(ref FCurrentCookie);
			}

			if ((FCloseConnectionOnUnauthorizedData) && ((FCurrentRequestParams.ContentLength > 0) || (FCurrentRequestParams.Chunked)))
			{
				response.UseKeepAlive = false;
			}
			else
			{
				response.UseKeepAlive = (FCurrentRequestParams.KeepAlive) && (FAllowKeepAlive);
			}

			self.SendResponseHeaders(FCurrentRequestParams, response);
			if ((Content == null ? 0 : Content.Length) > 0)
				self.SendResponseData(Content);
			self.ResponseComplete();

			if (!response.UseKeepAlive)
			{
				Close(true);
				object __tempObject3 = FCurrentRequestParams;
				SBUtils.__Global.FreeAndNil(ref __tempObject3);
				FCurrentRequestParams = (TElHTTPServerRequestParams)(__tempObject3);

				result = false;
			}
			else
			{
				// Staying open: switch to the body stage so leftover request bytes are consumed.
				// An unknown length without chunking is treated as zero.
				FConnStage = TSBHTTPServerConnStage.csBody;
				if ((FCurrentRequestParams.ContentLength < 0) && (!FCurrentRequestParams.Chunked))
					FCurrentRequestParams.ContentLength = 0;
			}

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendPageWithStatusCode", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the login form as a 200 page built from FAuthFormTemplate and attaches any pending
		/// session cookie. The rest of the current request is then drained without raising the body
		/// event, or the connection is closed.
		/// </summary>
		protected internal void SendAuthRequiredPage()
		{
			TElHTTPServerResponseParams Response;
			byte[] content;
			bool handled;
			string pageText;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendAuthRequiredPage", "Sending authentication required page");
				}
			}
			Response = new TElHTTPServerResponseParams();
			object __tempObject6;

			handled = true;
			try
			{
				// The form is sent as an ordinary 200 page, not as a 401 challenge.
				Response.StatusCode = 200;
				Response.ReasonPhrase = __Global.GetDefaultReasonPhrase(200);
				Response.UseChunkedTransfer = false;
				if ((FCloseConnectionOnUnauthorizedData) && ((FCurrentRequestParams.ContentLength > 0) || (FCurrentRequestParams.Chunked)))
				{
					Response.UseKeepAlive = false;
				}
				else
				{
					Response.UseKeepAlive = (FCurrentRequestParams.KeepAlive) && (FAllowKeepAlive);
				}

				if (((FCurrentCookie == null ? 0 : FCurrentCookie.Length) > 0))
				{
					Response.Cookies.Add(FCurrentCookie);
					SBUtils.__Global.ReleaseString(ref FCurrentCookie);
				}

				pageText = SBStrUtils.__Global.StringReplace(FAuthFormTemplate, "%URL%", FLoginURL);
				pageText = SBStrUtils.__Global.StringReplace(pageText, "%LOGIN%", FAuthFormLoginFieldName);
				pageText = SBStrUtils.__Global.StringReplace(pageText, "%PASSWORD%", FAuthFormPasswordFieldName);

				if (FUseCSRFAttacksProtection)
				{
					// The CSRF token is created once per session (32 random characters) and reused
					// on later login pages, so a token from an earlier page still matches.
					if ((FCurrentSession.CSRFValue == null ? 0 : FCurrentSession.CSRFValue.Length) == 0)
						FCurrentSession.CSRFValue = SBRandom.__Global.SBRndString(32);
					pageText = SBStrUtils.__Global.StringReplace(pageText, "%CSRF%", FCSRFFieldName);
					pageText = SBStrUtils.__Global.StringReplace(pageText, "%CSRF_TOKEN%", FCurrentSession.CSRFValue);
				}
				content = SBStrUtils.__Global.StrToUTF8(pageText);

				Response.ContentLength = content == null ? 0 : content.Length;

				self.SendResponseHeaders(FCurrentRequestParams, Response);
				self.SendResponseData(content);
				self.ResponseComplete();
				// ResponseComplete has already freed Response through FCurrentResponseParams, so
				// the finally block must not free it again.
				handled = false;
				SBUtils.__Global.ReleaseArray(ref content);
				SBUtils.__Global.ReleaseString(ref pageText);

				if (!Response.UseKeepAlive)
				{
					Close(true);
					__tempObject6 = FCurrentRequestParams;
					SBUtils.__Global.FreeAndNil(ref __tempObject6);
					FCurrentRequestParams = (TElHTTPServerRequestParams)(__tempObject6);

				}
				else
				{
					FConnStage = TSBHTTPServerConnStage.csBody;
					// Suppresses OnRequestBodyReceived for the remainder of this request.
					FFireOnBodyEvent = false;
					if ((FCurrentRequestParams.ContentLength < 0) && (!FCurrentRequestParams.Chunked))
						FCurrentRequestParams.ContentLength = 0;
				}
			}
			finally
			{
				if (handled)
				{
					__tempObject6 = Response;
					SBUtils.__Global.FreeAndNil(ref __tempObject6);
					Response = (TElHTTPServerResponseParams)(__tempObject6);
				}
			}
		}

		/// <summary>
		/// Entry point for an OAuth2 authorization request, driven by the query string of the
		/// current URL. response_type "code" or "token" selects the flow; any other value is
		/// redirected back with unsupported_response_type when a redirect URI is given. It throws
		/// if there is no current session.
		/// </summary>
		protected internal bool ProcessOAuth2Request()
		{
			bool result;
			string responseType = null;
			SBStringList.TElStringList SL;
			string urlParams;
			string RedirectURL;
			string State;

			TElHTTPSServer self;

			self = this;

			result = true;
			if (FCurrentSession == null)
				throw new EElHTTPSServerError("No session exists for current user to initialize OAuth2");

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2Request", "Request Params URL: " + FCurrentRequestParams.URL);
				}
			}
			SL = new SBStringList.TElStringList();
			try
			{
				urlParams = TElHTTPUtils.ExtractURLParams(FCurrentRequestParams.URL);
				TElHTTPUtils.ParseHTTPParameters(urlParams, SL);
				SBUtils.__Global.ReleaseString(ref urlParams);
				// A URL without query parameters gets 400.
				if (SL.Count == 0)
				{
					result = self.SendStatusCode(400);
					return result;
				}

				responseType = SL.Value("response_type");
				RedirectURL = SBEncoding.__Global.URLDecode(SL.Value("redirect_uri"), false);
				State = SL.Value("state");
				if (SBStrUtils.__Global.StringEquals(responseType, "code"))
				{
					result = self.ProcessOAuth2CodeRequest(SL);
				}
				else if (SBStrUtils.__Global.StringEquals(responseType, "token"))
				{
					result = self.ProcessOAuth2TokenRequest(SL);
				}
				else
				{
					// With an unknown response type and no redirect URI, nothing is sent and the
					// result stays true.
					if ((RedirectURL == null ? 0 : RedirectURL.Length) > 0)
						result = self.SendErrorViaRedirection(RedirectURL, "unsupported_response_type", State, TSBOAUTH2ErrorReportType.oerParam);
				}
				SBUtils.__Global.ReleaseString(ref RedirectURL);
				SBUtils.__Global.ReleaseString(ref State);
			}
			finally
			{
				object __tempObject10 = SL;
				SBUtils.__Global.FreeAndNil(ref __tempObject10);
				SL = (SBStringList.TElStringList)(__tempObject10);
				SBUtils.__Global.ReleaseString(ref responseType);
			}

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2Request", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}

			return result;
		}

		/// <summary>
		/// Starts the authorization-code flow. It checks the client and scope, redirecting errors
		/// as query parameters. It stores a new code, tokens, state and a random confirm postfix on
		/// the current session, then sends the consent page. The access and refresh tokens made
		/// here are the ones DoRequestBodyReceived later returns for the code.
		/// </summary>
		protected internal bool ProcessOAuth2CodeRequest(SBStringList.TElStringList SL)
		{
			bool result;
			string clientID;
			string RedirectURI;
			string scope;
			string appScope;
			string state;
			bool hasRedirectURI;
			TElHTTPOAuth2ApplicationInfo appInfo;
			byte[] confirmationPage;

			TElHTTPSServer self;

			self = this;

			clientID = SL.Value("client_id");
			RedirectURI = SBEncoding.__Global.URLDecode(SL.Value("redirect_uri"), false);
			scope = SBEncoding.__Global.URLDecode(SL.Value("scope"), false);
			state = SL.Value("state");
			hasRedirectURI = (RedirectURI == null ? 0 : RedirectURI.Length) > 0;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2CodeRequest", "ClientID: " + clientID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2CodeRequest", "RedirectURI: " + RedirectURI);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2CodeRequest", "Scope: " + scope);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2CodeRequest", "State: " + state);
				}
			}

			appInfo = FApplicationInfoStorage.Find(clientID);
			// An unknown client gets unauthorized_client, redirected to the URI the request gave,
			// which may be empty.
			if (appInfo == null)
			{
				result = self.SendErrorViaRedirection(RedirectURI, "unauthorized_client", state, TSBOAUTH2ErrorReportType.oerParam);
				return result;
			}

			// Without a redirect_uri parameter, the client's registered redirect URI is used for
			// errors and is stored on the session.
			if (!hasRedirectURI)
			{
				RedirectURI = appInfo.RedirectURI;
				hasRedirectURI = true;
			}
			if (SBStrUtils.__Global.StringEquals(clientID, SBStrUtils.__Global.EmptyString))
			{
				result = self.SendErrorViaRedirection(RedirectURI, "invalid_request", state, TSBOAUTH2ErrorReportType.oerParam);
				return result;
			}

			// A requested scope is refused only when the client lists scopes and none has that
			// name. For example, scope "read" against a list containing only "write" gives
			// invalid_scope, while an empty scope or empty list passes.
			if ((!SBStrUtils.__Global.StringEquals(scope, SBStrUtils.__Global.EmptyString)) && (appInfo.Scopes.Count > 0) && (appInfo.Scopes.IndexOfName(scope) < 0))
			{
				result = self.SendErrorViaRedirection(RedirectURI, "invalid_scope", state, TSBOAUTH2ErrorReportType.oerParam);
				return result;
			}

			// The scope list's value for that name becomes the text shown on the consent page; if
			// there is none, the raw scope is shown.
			appScope = appInfo.Scopes.Value(scope);
			if ((appScope == null ? 0 : appScope.Length) == 0)
				appScope = scope;

			FCurrentSession.AuthCode = SBRandom.__Global.SBRndString(FTokenLength);
			// The code is bound to this client id, and the code exchange checks the binding.
			FCurrentSession.FAuthCodeClientID = clientID;
			FCurrentSession.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
			FCurrentSession.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
			// The random 32-character postfix is appended to the allow and deny URLs, so only the
			// consent page just shown holds valid links.
			FCurrentSession.ConfirmPostfix = SBRandom.__Global.SBRndString(32);
			FCurrentSession.State = state;
			FCurrentSession.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
			if (hasRedirectURI)
				FCurrentSession.RedirectURL = RedirectURI;

			confirmationPage = self.PrepareConfirmationPage(appInfo.Name, appScope);
			result = self.SendPageWithStatusCode(200, confirmationPage);

			SBUtils.__Global.ReleaseArray(ref confirmationPage);
			SBUtils.__Global.ReleaseString(ref clientID);
			SBUtils.__Global.ReleaseString(ref RedirectURI);
			SBUtils.__Global.ReleaseString(ref scope);
			SBUtils.__Global.ReleaseString(ref appScope);
			SBUtils.__Global.ReleaseString(ref state);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2CodeRequest", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Starts the implicit flow. It checks the client and scope the same way as the code flow,
		/// but reports errors in the redirect fragment, records the implicit grant type, and does
		/// not bind the code to a client id.
		/// </summary>
		protected internal bool ProcessOAuth2TokenRequest(SBStringList.TElStringList SL)
		{
			bool result;

			string clientID;
			string RedirectURI;
			string scope;
			string appScope;
			string state;
			bool hasRedirectURI;
			TElHTTPOAuth2ApplicationInfo appInfo;
			byte[] confirmationPage;

			TElHTTPSServer self;

			self = this;

			clientID = SL.Value("client_id");
			RedirectURI = SBEncoding.__Global.URLDecode(SL.Value("redirect_uri"), false);
			scope = SBEncoding.__Global.URLDecode(SL.Value("scope"), false);
			state = SL.Value("state");
			hasRedirectURI = (RedirectURI == null ? 0 : RedirectURI.Length) > 0;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2TokenRequest", "ClientID: " + clientID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2TokenRequest", "RedirectURI: " + RedirectURI);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2TokenRequest", "Scope: " + scope);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2TokenRequest", "State: " + state);
				}
			}

			appInfo = FApplicationInfoStorage.Find(clientID);
			if (appInfo == null)
			{
				result = self.SendErrorViaRedirection(RedirectURI, "unauthorized_client", state, TSBOAUTH2ErrorReportType.oerFragment);
				return result;
			}

			if (!hasRedirectURI)
			{
				RedirectURI = appInfo.RedirectURI;
				hasRedirectURI = true;
			}
			if (SBStrUtils.__Global.StringEquals(clientID, SBStrUtils.__Global.EmptyString))
			{
				result = self.SendErrorViaRedirection(RedirectURI, "invalid_request", state,  TSBOAUTH2ErrorReportType.oerFragment);
				return result;
			}

			if ((!SBStrUtils.__Global.StringEquals(scope, SBStrUtils.__Global.EmptyString)) && (appInfo.Scopes.Count > 0) && (appInfo.Scopes.IndexOfName(scope)<0))
			{
				result = self.SendErrorViaRedirection(RedirectURI, "invalid_scope", state, TSBOAUTH2ErrorReportType.oerFragment);
				return result;
			}

			appScope = appInfo.Scopes.Value(scope);
			if ((appScope == null ? 0 : appScope.Length) == 0)
				appScope = scope;

			FCurrentSession.AuthCode = SBRandom.__Global.SBRndString(FTokenLength);
			FCurrentSession.AccessToken = SBRandom.__Global.SBRndString(FTokenLength);
			FCurrentSession.RefreshToken = SBRandom.__Global.SBRndString(FTokenLength);
			FCurrentSession.ConfirmPostfix = SBRandom.__Global.SBRndString(32);
			FCurrentSession.State = state;
			FCurrentSession.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthImplicit;
			if (hasRedirectURI)
				FCurrentSession.RedirectURL = RedirectURI;

			confirmationPage = self.PrepareConfirmationPage(appInfo.Name, appScope);
			result = self.SendPageWithStatusCode(200, confirmationPage);

			SBUtils.__Global.ReleaseArray(ref confirmationPage);
			SBUtils.__Global.ReleaseString(ref clientID);
			SBUtils.__Global.ReleaseString(ref RedirectURI);
			SBUtils.__Global.ReleaseString(ref scope);
			SBUtils.__Global.ReleaseString(ref appScope);
			SBUtils.__Global.ReleaseString(ref state);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessOAuth2TokenRequest", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Fills the consent page template and returns it as UTF-8 bytes. Example: with the default
		/// allow URL and postfix P, %ALLOW_URL% becomes "/oauth/allow" followed by P. The scope
		/// text is HTML-encoded before it is inserted.
		/// </summary>
		protected internal byte[] PrepareConfirmationPage(string AppName, string Scope)
		{
			byte[] result;

			string pageText;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "PrepareConfirmationPage", "AppName: " + AppName);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "PrepareConfirmationPage", "Scope: " + Scope);
				}
			}

			pageText = SBStrUtils.__Global.StringReplace(FConfirmPageTemplate, "%APPNAME%", AppName);
			pageText = SBStrUtils.__Global.StringReplace(pageText, "%SCOPE%", System.Net.WebUtility.HtmlEncode(Scope));
			pageText = SBStrUtils.__Global.StringReplace(pageText, "%DENY_URL%", FAuthDenyURL + FCurrentSession.ConfirmPostfix);
			pageText = SBStrUtils.__Global.StringReplace(pageText, "%ALLOW_URL%", FAuthAllowURL + FCurrentSession.ConfirmPostfix);

			result = SBStrUtils.__Global.StrToUTF8(pageText);
			SBUtils.__Global.ReleaseString(ref pageText);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "PrepareConfirmationPage", "Result:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "PrepareConfirmationPage", result, 0, result == null ? 0 : result.Length);
				}
			}
			return result;
		}

		/// <summary>
		/// Sends a 400 JSON reply whose body is always {"error":"invalid_request"}, whatever the
		/// cause.
		/// </summary>
		protected internal bool SendJsonError()
		{
			bool result;
			byte[] content;
			TElHTTPSServer self;

			self = this;

			content = SBStrUtils.__Global.StrToUTF8("{\"error\":\"invalid_request\"}");
			result = self.SendPageWithStatusCode(400, content, "", "application/json", "", "", TSBOAUTH2ErrorReportType.oerNone);

			SBUtils.__Global.ReleaseArray(ref content);
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendJsonError", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the token JSON with status 200. Example: token abc, refresh token def, 3600 and
		/// the Bearer type give {"access_token":"abc", "expires_in":3600, "refresh_token":"def",
		/// "token_type":"Bearer"}.
		/// </summary>
		protected internal bool SendAccessToken(string Token, string RefreshToken, int ExpiresIn)
		{
			bool result;
			byte[] content;

			string tokenStr;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendAccessToken", "Token: " + new String('*', Token == null ? 0 : Token.Length));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendAccessToken", "RefreshToken: " + new String('*', RefreshToken == null ? 0 : RefreshToken.Length));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendAccessToken", "ExpiresIn: " + SBStrUtils.__Global.IntToStr(ExpiresIn));
				}
			}

			tokenStr = "{\"access_token\":\"" + Token + "\", \"expires_in\":" + SBStrUtils.__Global.IntToStr(ExpiresIn) + ", \"refresh_token\":\"" + RefreshToken + "\", \"token_type\":\"" + FTokenType + "\"}";
			content = SBStrUtils.__Global.StrToUTF8(tokenStr);
			result = self.SendPageWithStatusCode(200, content, SBStrUtils.__Global.EmptyString, "application/json", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, TSBOAUTH2ErrorReportType.oerNone);

			SBUtils.__Global.ReleaseArray(ref content);
			SBUtils.__Global.ReleaseString(ref tokenStr);
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendAccessToken", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Sends a 302 to URL with an empty body.
		/// </summary>
		protected internal bool SendRedirectTo(string URL)
		{
			bool result;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendRedirectTo", "URL: " + URL);
				}
			}
			result = self.SendPageWithStatusCode(302, SBUtils.__Global.EmptyArray(), URL, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString,  TSBOAUTH2ErrorReportType.oerNone);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendRedirectTo", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Sends a 302 to URL; with no error text passed, ErrorType does not change the Location.
		/// </summary>
		protected internal bool SendRedirectTo(string URL, TSBOAUTH2ErrorReportType ErrorType)
		{
			bool result;
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendRedirectTo", "URL: " + URL);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendRedirectTo", "ErrorType: " + SBStrUtils.__Global.IntToStr((int)ErrorType));
				}
			}
			result = self.SendPageWithStatusCode(302, SBUtils.__Global.EmptyArray(), URL, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, ErrorType);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendRedirectTo", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Sends a 302 that carries Error and State in the query or fragment of URL, as ErrorType
		/// selects.
		/// </summary>
		protected internal bool SendErrorViaRedirection(string URL, string Error,  string State, TSBOAUTH2ErrorReportType ErrorType)
		{
			bool result;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendErrorViaRedirection", "URL: " + URL);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendErrorViaRedirection", "Error: " + Error);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendErrorViaRedirection", "State: " + State);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendErrorViaRedirection", "ErrorType: " + SBStrUtils.__Global.IntToStr((int)ErrorType));
				}
			}
			result = self.SendPageWithStatusCode(302, SBUtils.__Global.EmptyArray(), URL, SBStrUtils.__Global.EmptyString, Error, State, ErrorType);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendErrorViaRedirection", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the token from an Authorization header of the form "&lt;token type&gt;
		/// &lt;token&gt;". Example: "Bearer abc" yields abc, while "Bearer a b" has three parts and
		/// yields false. The header is read from the current request fields.
		/// </summary>
		protected internal bool ExtractAccessToken(TElHTTPServerRequestParams RequestInfo, out string Token)
		{
			bool result;
			string authHeader;
			string []authParams;

			TElHTTPSServer self;
			self = this;

			Token = SBStrUtils.__Global.EmptyString;
			result = false;
			authHeader = FCurrentRequestParams.Authorization;
			authParams = SBStrUtils.__Global.StringSplit(authHeader, ' ');
			if ((authParams == null ? 0 : authParams.Length)!= 2 || !SBStrUtils.__Global.StringEquals(authParams[0], FTokenType))
			{
				return result;
			}

			Token = authParams[1];
			result = true;
			SBUtils.__Global.ReleaseString(ref authHeader);

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ExtractAccessToken", "Token: " + new String('*', Token == null ? 0 : Token.Length));
				}
			}

			return result;
		}

		/// <summary>
		/// Sends response bytes to the TLS engine. When the slice is only part of Buffer it is
		/// copied first, because FServer.SendData takes the whole array.
		/// </summary>
		protected internal void DoSendData(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] tempBuffer = null;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSendData", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSendData", Buffer, StartIndex, Count);
				}
			}
			if ((StartIndex > 0) || (Count < (Buffer == null ? 0 : Buffer.Length)))
			{
				SBUtils.__Global.SetLength(ref tempBuffer, Count);
				SBUtils.__Global.SBMove(Buffer, StartIndex, tempBuffer, 0, Count);
				FServer.SendData(tempBuffer);
			}
			else
				FServer.SendData(Buffer);
			SBUtils.__Global.ReleaseArray(ref tempBuffer);
		}

		/// <summary>
		/// First stage of response output: compresses the data when the response uses compression,
		/// then passes it to the transfer-encoding stage. Compression has to come before chunking
		/// so the chunks frame the compressed stream.
		/// </summary>
		protected internal void SendContentEncodedData(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] tempBuffer = null;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendContentEncodedData", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendContentEncodedData", Buffer, StartIndex, Count);
				}
			}
			if (FCurrentResponseParams != null && FCurrentResponseParams.FRealCompressed)
			{
				// The level is applied on each call, so a change to the response's
				// CompressionLevel between data calls takes effect.
				FRespCompressedProcessor.CompressionLevel = FCurrentResponseParams.CompressionLevel;
				tempBuffer = FRespCompressedProcessor.EncodeData(Buffer, StartIndex, Count);
				TElHTTPSServer __with5 = this;

				__with5.SendTransferEncodedData(tempBuffer, 0, tempBuffer == null ? 0 : tempBuffer.Length);
			}
			else
				self.SendTransferEncodedData(Buffer, StartIndex, Count);
			SBUtils.__Global.ReleaseArray(ref tempBuffer);
		}

		/// <summary>
		/// Second stage of response output: wraps the data in chunk framing for chunked responses,
		/// then sends it. With no current response, data goes out unframed.
		/// </summary>
		protected internal void SendTransferEncodedData(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] tempBuffer = null;
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendTransferEncodedData", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendTransferEncodedData", Buffer, StartIndex, Count);
				}
			}
			if (FCurrentResponseParams != null && FCurrentResponseParams.FRealChunked)
			{
				tempBuffer = FRespChunkedProcessor.EncodeData(Buffer, StartIndex, Count);
				TElHTTPSServer __with6 = this;

				__with6.DoSendData(tempBuffer, 0, tempBuffer == null ? 0 : tempBuffer.Length);
			}
			else
				self.DoSendData(Buffer, StartIndex, Count);
			SBUtils.__Global.ReleaseArray(ref tempBuffer);
		}

		/// <summary>
		/// Drops the query string. Example: "/page?x=1" becomes "/page", and a URL without '?' is
		/// returned unchanged.
		/// </summary>
		protected internal string RemoveURLParams(string URL)
		{
			string result;
			int I;

			I = SBStrUtils.__Global.StringIndexOf(URL, '?');

			if (I < 0)
				result = URL;
			else
				result = SBStrUtils.__Global.StringRemove(URL, I);

			return result;
		}

		/// <summary>
		/// Indexed cipher-suite switch; the value lives in FServer and is reached through the
		/// SSLCipherSuites indexer.
		/// </summary>
		protected internal bool GetSSLCipherSuite(short Index)
		{
			bool result;

			result = FServer[Index];

			return result;
		}

		protected internal void SetSSLCipherSuite(short Index, bool Value)
		{
		  FServer[Index] = Value;
		}

		protected internal int GetSSLCipherSuitePriority(short Index)
		{
			int result;

			result = FServer.get_CipherSuitePriorities(Index);

			return result;
		}

		protected internal void SetSSLCipherSuitePriority(short Index, int Value)
		{
		  FServer.set_CipherSuitePriorities(Index, Value);
		}

		protected internal bool GetSSLCompressionAlgorithm(short Index)
		{
			bool result;

			result = FServer.get_CompressionAlgorithms(Index);

			return result;
		}

		protected internal void SetSSLCompressionAlgorithm(short Index, bool Value)
		{
		  FServer.set_CompressionAlgorithms(Index, Value);
		}

		protected internal short GetCurrentSSLCompressionAlgorithm()
		{
			short result;

			result = FServer.CompressionAlgorithm;

			return result;
		}

		protected internal short GetCurrentSSLCipherSuite()
		{
			short result;

			result = FServer.CipherSuite;

			return result;
		}

		protected internal short GetSSLVersion()
		{
			short result;

			result = FServer.CurrentVersion;

			return result;
		}

		protected internal SBSSLCommon.TElSSLConnectionInfo GetSSLConnectionInfo()
		{
			SBSSLCommon.TElSSLConnectionInfo result;

			result = FServer.ConnectionInfo;

			return result;
		}

		protected internal short GetSSLOptions()
		{
			short result;

			result = FServer.Options;

			return result;
		}

		protected internal void SetSSLOptions(short Value)
		{
			FServer.Options = Value;
		}

		protected internal SBSSLCommon.TSBRenegotiationAttackPreventionMode GetSSLRenegotiationAttackPreventionMode()
		{
			SBSSLCommon.TSBRenegotiationAttackPreventionMode result;

			result = FServer.RenegotiationAttackPreventionMode;

			return result;
		}

		protected internal void SetSSLRenegotiationAttackPreventionMode(SBSSLCommon.TSBRenegotiationAttackPreventionMode Value)
		{
			FServer.RenegotiationAttackPreventionMode = Value;
		}


		/// <summary>
		/// Creates the TLS engine and routes its events to this class. Incoming data flows through
		/// IntDoData and outgoing data through DoSend. It also creates the four body processors and
		/// sets the defaults for authentication, sessions and OAuth2.
		/// </summary>
		public TElHTTPSServer( SBBaseClasses.TSBComponentBase AOwner )
		{
			// The TLS server has no owner, so this class frees it in Destroy.
			FServer = new SBSSLServer.TElSSLServer((SBBaseClasses.Component) null);
			FServer.OnSend += DoSend;
			FServer.OnReceive += DoReceive;
			FServer.OnData += IntDoData;
			FServer.OnOpenConnection += DoOpenConnection;
			FServer.OnCertificateValidate += DoCertificateValidate;
			FServer.OnCiphersNegotiated += DoCiphersNegotiated;
			FServer.OnError += DoSSLError;
			FServer.OnExtensionsReceived += DoExtensionsReceived;
			FServer.OnExtensionsPrepared += DoExtensionsPrepared;
			FServer.OnKeyNeeded += DoKeyNeeded;
			FServer.OnCloseConnection += DoCloseConnection;
			FServer.OnRenegotiationStart += DoRenegotiationStart;
			FServer.OnCertificateURLs += DoCertificateURLs;
			FServer.OnGetSrpDb += DoGetSrpDb;
			FReqChunkedProcessor = new TElHTTPChunkedProcessor();
			FRespChunkedProcessor = new TElHTTPChunkedProcessor();
			FReqCompressedProcessor = new TElHTTPCompressedProcessor();
			FRespCompressedProcessor = new TElHTTPCompressedProcessor();
			FWSServer = null;
			FSendForbiddenAuto = true;
			FAuthRealm = "SecureBlackbox";
			FCloseConnectionOnUnauthorizedData = true;
			FAuthWebForm = false;
			FLoginURL = "/sbb/login";
			FLogoutURL = "/sbb/logout";
			FAuthFormTemplate = "<html><head><title>HTTP Login Page</title></head><body><center><h1>Enter login credentials</h2><form action=\"%URL%\" method=\"POST\">Login:<br/><input type=\"text\" name=\"%LOGIN%\"/><br/>Password:<br/><input type=\"password\" name=\"%PASSWORD%\"/><br/><input type=\"hidden\" name=\"%CSRF%\" value=\"%CSRF_TOKEN%\"/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";
			// Login and token bodies are collected up to 10240 bytes.
			FLoginRequestSizeLimit = 10240;
			FSessionTTL = 1800000;
			// Tokens last 3600 seconds, one hour, by default.
			FTokenTTL = 3600;
			FSessionCookieName = "SECUREBLACKBOXSESSION";
			FCurrentSession = null;
			FAuthFormLoginFieldName = "login";
			FAuthFormPasswordFieldName = "password";
			FCSRFFieldName = "_csrf";
			FAfterLogoutPage = "/";
			FUseOAuth2 = false;
			FAuthorizationURL = "/oauth";
			FTokenURL = "/token";
			FAuthDenyURL = "/oauth/deny";
			FAuthAllowURL = "/oauth/allow";
			FConfirmPageTemplate = "<html><head><title>SecureBlackbox OAuth2 Confirmation Page</title></head><body><center><h1>An application would like to connect to your account!</h1><h2>The application %APPNAME% would like the ability to access:</h2><h3>%SCOPE%</h3><button type=\"button\" id=\"yes\">Yes</button><button type=\"button\" id=\"no\">No</button></center><script>document.getElementById('yes').onclick = function() {window.location = \"%ALLOW_URL%\";};document.getElementById('no').onclick = function() {window.location = \"%DENY_URL%\";};</script></body></html>";
			FCurrentCookie = SBStrUtils.__Global.EmptyString;
			FTokenType = "Bearer";
			FAuthorizationDeniedPage = SBStrUtils.__Global.EmptyString;
			FFireOnBodyEvent = true;
			// 40-character codes and tokens, at most 3 login attempts per session, and CSRF
			// protection on by default.
			FTokenLength = 40;
			FUseCSRFAttacksProtection = true;
			FMaxLoginAttempts = 3;
			FAllowOptionsResponseWithoutAuth = false;
		}

		/// <summary>
		/// Parameterless form that passes a null owner.
		/// </summary>
		public TElHTTPSServer()
			: this(null)
		{
		}

		/// <summary>
		/// Frees the WebSocket server first, then the TLS engine, the request and response objects
		/// and the four processors, and releases the buffers and strings before the base class
		/// cleans up.
		/// </summary>
		public override  void Destroy()
		{
			object __tempObject14;
			if (FWSServer != null)
			{
				__tempObject14 = FWSServer;
				SBUtils.__Global.FreeAndNil(ref __tempObject14);
				FWSServer = (SBWebSocketServer.TElWebSocketServer)(__tempObject14);
			}
			__tempObject14 = FServer;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FServer = (SBSSLServer.TElSSLServer)(__tempObject14);

			__tempObject14 = FCurrentRequestParams;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FCurrentRequestParams = (TElHTTPServerRequestParams)(__tempObject14);

			__tempObject14 = FCurrentResponseParams;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FCurrentResponseParams = (TElHTTPServerResponseParams)(__tempObject14);

			__tempObject14 = FReqChunkedProcessor;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FReqChunkedProcessor = (TElHTTPChunkedProcessor)(__tempObject14);

			__tempObject14 = FRespChunkedProcessor;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FRespChunkedProcessor = (TElHTTPChunkedProcessor)(__tempObject14);

			__tempObject14 = FReqCompressedProcessor;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FReqCompressedProcessor = (TElHTTPCompressedProcessor)(__tempObject14);

			__tempObject14 = FRespCompressedProcessor;
			SBUtils.__Global.FreeAndNil(ref __tempObject14);
			FRespCompressedProcessor = (TElHTTPCompressedProcessor)(__tempObject14);

			SBUtils.__Global.ReleaseArray(ref FInBuffer);
			SBUtils.__Global.ReleaseString(ref FLoginURL);
			SBUtils.__Global.ReleaseString(ref FLogoutURL);
			SBUtils.__Global.ReleaseString(ref FAuthFormTemplate);
			SBUtils.__Global.ReleaseString(ref FSessionCookieName);
			SBUtils.__Global.ReleaseString(ref FAuthFormLoginFieldName);
			SBUtils.__Global.ReleaseString(ref FAuthFormPasswordFieldName);
			SBUtils.__Global.ReleaseString(ref FAfterLogoutPage);
			SBUtils.__Global.ReleaseString(ref FAuthorizationURL);
			SBUtils.__Global.ReleaseString(ref FConfirmPageTemplate);
			SBUtils.__Global.ReleaseString(ref FAuthDenyURL);
			SBUtils.__Global.ReleaseString(ref FAuthAllowURL);
			SBUtils.__Global.ReleaseString(ref FCurrentCookie);
			SBUtils.__Global.ReleaseString(ref FTokenURL);
			SBUtils.__Global.ReleaseString(ref FTokenType);
			SBUtils.__Global.ReleaseString(ref FAuthorizationDeniedPage);
			SBUtils.__Global.ReleaseString(ref FCSRFFieldName);


			base.Destroy();
		}

		/// <summary>
		/// Resets the parse state before opening the TLS engine, so no bytes from an earlier
		/// connection are carried over.
		/// </summary>
		public override void Open()
		{
			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "Open", "Opening connection");
				}
			}
			self.InitializeFields();
			FServer.Open();
		}

		/// <summary>
		/// To be called when the transport has bytes ready; FServer then pulls them through
		/// DoReceive and delivers decrypted data to IntDoData.
		/// </summary>
		public override void DataAvailable()
		{
			FServer.DataAvailable();
		}

		public override bool GetActive()
		{
			bool result;

			result = FServer.Active;

			return result;
		}

		/// <summary>
		/// Writes the interim "100 Continue" line as response data. With no response in progress it
		/// goes out without compression or chunk framing.
		/// </summary>
		public void Send100Continue()
		{
			byte[] Buffer;
			TElHTTPSServer self;
			self = this;

			Buffer = SBUtils.__Global.BytesOfString("HTTP/1.1 100 Continue\r\n\r\n");
			self.SendResponseData(Buffer);
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}

		/// <summary>
		/// Starts a response, after a license check that can throw. It takes ownership of
		/// ResponseParameters, works out the actual keep-alive, chunking and compression from both
		/// request and response, then sends the composed header. Data calls and ResponseComplete
		/// must follow in that order.
		/// </summary>
		public void SendResponseHeaders(TElHTTPServerRequestParams RequestParameters, TElHTTPServerResponseParams ResponseParameters)
		{
			byte[] header;
			TElHTTPSServer self;
			self = this;

			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(12)))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "RequestParameters:");
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "HTTPVersion: " + SBStrUtils.__Global.IntToStr((int)RequestParameters.FHTTPVersion));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "KeepAlive: " + SBUtils.__Global.SBBoolToStr(RequestParameters.KeepAlive));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "AcceptGzip: " + SBUtils.__Global.SBBoolToStr(RequestParameters.FAcceptGZip));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "AcceptDeflate: " + SBUtils.__Global.SBBoolToStr(RequestParameters.FAcceptDeflate));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "PreferGzip: " + SBUtils.__Global.SBBoolToStr(RequestParameters.FPreferGzip));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "AcceptCompression: " + SBUtils.__Global.SBBoolToStr(RequestParameters.FAcceptCompression));
				}
			}
			FCurrentResponseParams = ResponseParameters;
			ResponseParameters.FHTTPVersion = RequestParameters.FHTTPVersion;
			// Keep-alive is used only when both sides want it.
			ResponseParameters.FRealKeepAlive = RequestParameters.KeepAlive && ResponseParameters.UseKeepAlive;
			// HTTP/1.0 has no chunked transfer, so chunking is off for it even when requested.
			ResponseParameters.FRealChunked = (ResponseParameters.FHTTPVersion != SBHTTPSConstants.TSBHTTPVersion.hvHTTP10) && (ResponseParameters.UseChunkedTransfer);
			ResponseParameters.FGZipped = RequestParameters.FAcceptGZip;
			ResponseParameters.FDeflated = RequestParameters.FAcceptDeflate;
			ResponseParameters.FPreferGzip = RequestParameters.FPreferGzip;
			// Compression is used only when the client accepts gzip or deflate and the response
			// asks for it.
			ResponseParameters.FRealCompressed = (RequestParameters.FAcceptCompression) && (ResponseParameters.UseCompression);
			FRespCompressedProcessor.CompressionLevel = ResponseParameters.CompressionLevel;
			header = self.ComposeResponseHeader(ResponseParameters);
			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", "Response:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "SendResponseHeaders", header, 0, header == null ? 0 : header.Length);
				}
			}
			// The same gzip-or-deflate choice as the Content-Encoding line, so the encoder matches
			// the announced coding.
			if (ResponseParameters.FGZipped && ResponseParameters.FDeflated ? ResponseParameters.FPreferGzip : ResponseParameters.FGZipped)
			{
				FRespCompressedProcessor.Gzipped = true;
			}
			else
				FRespCompressedProcessor.Deflated = true;

			self.DoSendData(header,0,header == null ? 0 : header.Length);
			SBUtils.__Global.ReleaseArray(ref header);

		}

		/// <summary>
		/// Sends the whole array through compression and chunking.
		/// </summary>
		public void SendResponseData(byte[] Buffer)
		{
			TElHTTPSServer self;

			self = this;
			self.SendContentEncodedData(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>
		/// Sends Count bytes starting at StartIndex through compression and chunking.
		/// </summary>
		public void SendResponseData(byte[] Buffer, int StartIndex, int Count)
		{
			TElHTTPSServer self;

			self = this;
			self.SendContentEncodedData(Buffer, StartIndex, Count);
		}

		/// <summary>
		/// Sends the first Size bytes of Buffer.
		/// </summary>
		public void SendResponseData(byte[] Buffer, int Size)
		{
			TElHTTPSServer self;

			self = this;
			self.SendContentEncodedData(Buffer, 0, Size);
		}

		/// <summary>
		/// Copies the stream to the response in blocks of 102400 bytes.
		/// </summary>
		public void SendResponseData(System.IO.Stream Strm)
		{
			byte[] buffer = null;
			int read;
			TElHTTPSServer self;
			self = this;

			SBUtils.__Global.SetLength(ref buffer, 102400);
			try
			{
				do
				{
					// The loop stops at end of stream, when a read returns 0, or as soon as the
					// connection is no longer active.
					read = Strm.Read(buffer, 0, buffer == null ? 0 : buffer.Length);
					if (read > 0)
					{
						self.SendContentEncodedData(buffer, 0, read);
					}
				}
				while (!((read <= 0) || (!self.Active)));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buffer);
			}
		}

		/// <summary>
		/// Finishes the current response: flushes the compressor, sends the final zero-length chunk
		/// when chunked, then frees the response object so later data is sent unencoded. It does
		/// nothing when no response is open.
		/// </summary>
		public void ResponseComplete()
		{
			byte[] dummyBuffer = null;
			TElHTTPSServer self;

			self = this;

			if (FCurrentResponseParams != null)
			{
				// A one-byte array is used only so a non-null buffer is passed; every call below
				// sends zero bytes from it.
				SBUtils.__Global.SetLength(ref dummyBuffer, 1);

				if (SBDumper.__Global.Dumper != null)
				{
					if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ResponseComplete", "RealCompressed: " + SBUtils.__Global.SBBoolToStr(FCurrentResponseParams.FRealCompressed));
					}
				}

				if (FCurrentResponseParams.FRealCompressed)
				{
					// The flush's closing bytes go out as a chunk of their own and the
					// terminating chunk follows them; an empty flush already sent it.
					long chunkedBefore = FRespChunkedProcessor.BytesEncoded;
					self.SendContentEncodedData(dummyBuffer, 0, 0);
					if ((FCurrentResponseParams.FRealChunked) && (FRespChunkedProcessor.BytesEncoded != chunkedBefore))
					{
						self.SendTransferEncodedData(dummyBuffer, 0, 0);
					}
				}
				else
					if (FCurrentResponseParams.FRealChunked != false)
				{
					// An uncompressed chunked response ends with one empty transfer call, which
					// emits the terminating chunk.
					self.SendTransferEncodedData(dummyBuffer, 0, 0);
				}

				SBUtils.__Global.ReleaseArray(ref dummyBuffer);

				// The response object received in SendResponseHeaders is freed here, completing
				// the hand-over of ownership.
				object __tempObject15 = FCurrentResponseParams;
				SBUtils.__Global.FreeAndNil(ref __tempObject15);
				FCurrentResponseParams = (TElHTTPServerResponseParams)(__tempObject15);
			}
		}

		/// <summary>
		/// Closes the WebSocket layer before TLS and resets both compression processors. With
		/// Silent false it keeps pumping FServer.DataAvailable until the WebSocket server is
		/// inactive, so the call blocks until that closing exchange is done.
		/// </summary>
		public override void Close(bool Silent)
		{
			TElHTTPSServer self;
			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "Close", "Silent: " + SBUtils.__Global.SBBoolToStr(Silent));
				}
			}
			if (FWSServer != null)
			{
				FWSServer.Close(Silent);
				if (!Silent)
				{
					// Each pump processes transport data, letting the WebSocket close frames be
					// exchanged.
					while (FWSServer.Active)
					{
						FServer.DataAvailable();
					}
				}
			}
			FServer.Close(Silent);
			FReqCompressedProcessor.Reset();
			FRespCompressedProcessor.Reset();
		}

		/// <summary>
		/// Parses multipart form data held in memory. The returned list belongs to the caller; if
		/// parsing throws, the list is freed before the exception propagates.
		/// </summary>
		public SBHTTPSCommon.TElHTTPMultipartReaderList ParseMultipartFormData(string ContentType, byte[] Buffer)
		{
			SBHTTPSCommon.TElHTTPMultipartReaderList result;

			TElHTTPSServer self;

			self = this;

			if (SBDumper.__Global.Dumper != null)
			{
				if (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseMultipartFormData", "ContentType: " + ContentType);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseMultipartFormData", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ParseMultipartFormData", Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				}
			}
			result = new SBHTTPSCommon.TElHTTPMultipartReaderList();
			try
			{
				result.Parse(ContentType, Buffer, 0, Buffer == null ? 0 : Buffer.Length);
			}
			catch (System.Exception)
			{
				object __tempObject21 = result;
				SBUtils.__Global.FreeAndNil(ref __tempObject21);
				result = (SBHTTPSCommon.TElHTTPMultipartReaderList)(__tempObject21);
				throw ;
			}

			return result;
		}

		/// <summary>
		/// Reads the stream into one array sized from Strm.Length and parses it as in-memory data.
		/// </summary>
		public SBHTTPSCommon.TElHTTPMultipartReaderList ParseMultipartFormData(string ContentType, System.IO.Stream Strm)
		{
			SBHTTPSCommon.TElHTTPMultipartReaderList result;
			byte[] InData = null;

			TElHTTPSServer self;
			self = this;

			SBUtils.__Global.SetLength(ref InData, (int)Strm.Length);
			Strm.Read(InData, 0, InData == null ? 0 : InData.Length);
			result = self.ParseMultipartFormData(ContentType, InData);
			SBUtils.__Global.ReleaseArray(ref InData);

			return result;
		}

		/// <summary>
		/// With LoadData the stream is loaded into memory first; otherwise the list parses from the
		/// stream directly. On failure the list is freed and the exception rethrown.
		/// </summary>
		public SBHTTPSCommon.TElHTTPMultipartReaderList ParseMultipartFormData(string ContentType, System.IO.Stream Strm, bool LoadData)
		{
			SBHTTPSCommon.TElHTTPMultipartReaderList result;
			TElHTTPSServer self;

			self = this;

			if (LoadData)
				 result = self.ParseMultipartFormData(ContentType, Strm);
			else
			{

				result = new SBHTTPSCommon.TElHTTPMultipartReaderList();
				try
				{
					result.ParseStream(ContentType, Strm);
				}
				catch (System.Exception)
				{
					object __tempObject23 = result;
					SBUtils.__Global.FreeAndNil(ref __tempObject23);
					result = (SBHTTPSCommon.TElHTTPMultipartReaderList)(__tempObject23);

					throw ;
				}
			}
			return result;
		}

		/// <summary>
		/// Exposes the TLS engine as the generic SSL class.
		/// </summary>
		public SBSSLCommon.TElSSLClass GetControl()
		{
			SBSSLCommon.TElSSLClass result;

			result = FServer;
			return result;
		}

		/// <summary>
		/// Certificate-type handler registration is passed straight to the TLS engine through its
		/// container interface.
		/// </summary>
		public void AddCertTypeHandler(SBSSLCommon.TElSSLCertificateTypeHandler Handler)
		{
			((object)FServer as SBSSLCommon.IElSSLCertificateHandlerContainer).AddCertTypeHandler(Handler);
		}

		public void RemoveCertTypeHandler(SBSSLCommon.TElSSLCertificateTypeHandler Handler)
		{
			((object)FServer as SBSSLCommon.IElSSLCertificateHandlerContainer).RemoveCertTypeHandler(Handler);
		}

		public SBSSLCommon.TElSSLCertificateTypeHandler GetCertTypeHandler(SBSSLConstants.TElSSLCertificateType CertType)
		{
			SBSSLCommon.TElSSLCertificateTypeHandler result;
			result = ((object)FServer as SBSSLCommon.IElSSLCertificateHandlerContainer).GetCertTypeHandler(CertType);
			return result;
		}

		/// <summary>
		/// Copies TLS settings from a template server object into FServer.
		/// </summary>
		public void AssignTLSParamsFromTemplate(SBSSLServer.TElSSLServer Tpl)
		{
			FServer.AssignFromTemplate(Tpl);
		}

		/// <summary>
		/// Applies a predefined TLS configuration to FServer.
		/// </summary>
		public void ConfigureTLS(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration)
		{
			FServer.Configure(Configuration);
		}

		public short SSLCipherSuite
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetCurrentSSLCipherSuite();
			}
		}

		/// <summary>
		/// The indexer appears as SSLCipherSuites to other .NET languages; each index switches one
		/// cipher suite on FServer.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SSLCipherSuites")]
		public bool this[short Index]
		{
			get
			{
				TElHTTPSServer self;
				self = this;
				return self.GetSSLCipherSuite(Index);
			}
			set
			{
				TElHTTPSServer self;
				self = this;
				self.SetSSLCipherSuite(Index, value);
			}
		}

		public int get_SSLCipherSuitePriorities(short Index)
		{
			TElHTTPSServer self;
			self = this;
			return self.GetSSLCipherSuitePriority(Index);
		}

		public void set_SSLCipherSuitePriorities(short Index, int value)
		{
			TElHTTPSServer self;
			self = this;
			self.SetSSLCipherSuitePriority(Index, value);
		}

		public bool get_SSLCompressionAlgorithms(short Index)
		{
			TElHTTPSServer self;
			self = this;
			return self.GetSSLCompressionAlgorithm(Index);
		}

		public void set_SSLCompressionAlgorithms(short Index, bool value)
		{
			TElHTTPSServer self;
			self = this;
			self.SetSSLCompressionAlgorithm(Index, value);
		}

		public short SSLVersion
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLVersion();
			}
		}

		public short SSLCompressionAlgorithm
		{
			get
			{
				TElHTTPSServer self;
				self = this;
				return self.GetCurrentSSLCompressionAlgorithm();
			}
		}

		public SBSSLCommon.TElSSLConnectionInfo SSLConnectionInfo
		{
			get
			{
				TElHTTPSServer self;
				self = this;
				return self.GetSSLConnectionInfo();
			}
		}

		public SBSSLServer.TElSSLServer SSLServer
		{
			get
			{
				return FServer;
			}
		}

		/// <summary>
		/// Reports whether the TLS engine's connection is active.
		/// </summary>
		public bool Active
		{
			get
			{
				return GetActive();
			}
		}

		public bool AllowKeepAlive
		{
			get
			{
				return FAllowKeepAlive;
			}
			set
			{
				FAllowKeepAlive = value;
			}
		}

		public string AuthRealm
		{
			get
			{
				return FAuthRealm;
			}
			set
			{
				FAuthRealm = value;
			}
		}

		public bool AuthBasic
		{
			get
			{
				return FAuthBasic;
			}
			set
			{
				FAuthBasic = value;
			}
		}

		public bool AuthDigest
		{
			get
			{
				return FAuthDigest;
			}
			set
			{
				FAuthDigest = value;
			}
		}

		/// <summary>
		/// Digest nonce lifetime in seconds; zero or less disables the age check.
		/// </summary>
		public int AuthDigestExpire
		{
			get
			{
				return FAuthDigestExpire;
			}
			set
			{
				FAuthDigestExpire = value;
			}
		}

		public bool AllowOptionsResponseWithoutAuth
		{
			get
			{
				return FAllowOptionsResponseWithoutAuth;
			}
			set
			{
				FAllowOptionsResponseWithoutAuth = value;
			}
		}

		public bool CloseConnectionOnUnauthorizedData
		{
			get
			{
				return FCloseConnectionOnUnauthorizedData;
			}
			set
			{
				FCloseConnectionOnUnauthorizedData = value;
			}
		}

		public bool SendForbiddenAuto
		{
			get
			{
				return FSendForbiddenAuto;
			}
			set
			{
				FSendForbiddenAuto = value;
			}
		}

		/// <summary>
		/// Switches TLS on FServer on or off; GetResponseCookies also reads it to decide whether
		/// Secure cookies are sent.
		/// </summary>
		public bool SSLMode
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLMode();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetSSLMode(value);
			}
		}

		public bool SSLClientAuthentication
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetClientAuthentication();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetClientAuthentication(value);
			}
		}

		public SBSSLServer.TSBAuthenticationLevel SSLAuthenticationLevel
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetAuthenticationLevel();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetAuthenticationLevel(value);
			}
		}

		public bool SSLForceCertificateChain
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetForceCertificateChain();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetForceCertificateChain(value);
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetCertStorage();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetCertStorage(value);
			}
		}

		public SBSessionPool.TElSessionPool SSLSessionPool
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLSessionPool();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetSSLSessionPool(value);
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetClientCertStorage();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetClientCertStorage(value);
			}
		}

		public short SSLVersions
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLVersions();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetSSLVersions(value);
			}
		}

		public SBSSLCommon.TElServerSSLExtensions SSLExtensions
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLExtensions();
			}
		}

		public SBSSLCommon.TElCustomSSLExtensions SSLPeerExtensions
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLPeerExtensions();
			}
		}

		public short SSLOptions
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLOptions();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetSSLOptions(value);
			}
		}

		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSSLRenegotiationAttackPreventionMode();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetSSLRenegotiationAttackPreventionMode(value);
			}
		}

		public SBSRP.TElSRPCredentialStore SRPCredentialStore
		{
			get
			{
				TElHTTPSServer self;
				self = this;

				return self.GetSRPCredentialStore();
			}
			set
			{
				TElHTTPSServer self;
				self = this;

				self.SetSRPCredentialStore(value);
			}
		}

		/// <summary>
		/// Multicast handler; when several are attached, DoGetSrpDb gets the return value of the
		/// last one invoked, as usual for .NET delegates with a result.
		/// </summary>
		public event SBSSLServer.TSBServerSrpDbNeededEvent OnGetSrpDb
		{
			add
			{
				FSRPDbNeeded = (SBSSLServer.TSBServerSrpDbNeededEvent)System.Delegate.Combine(FSRPDbNeeded, value);
			}
			remove
			{
				FSRPDbNeeded = (SBSSLServer.TSBServerSrpDbNeededEvent)System.Delegate.Remove(FSRPDbNeeded, value);
			}
		}

		public bool AuthWebForm
		{
			get
			{
				return FAuthWebForm;
			}
			set
			{
				FAuthWebForm = value;
			}
		}

		public TElHTTPCustomSessionManager SessionManager
		{
			get
			{
				return FSessionManager;
			}
			set
			{
				FSessionManager = value;
			}
		}

		public string LoginURL
		{
			get
			{
				return FLoginURL;
			}
			set
			{
				FLoginURL = value;
			}
		}

		public string LogoutURL
		{
			get
			{
				return FLogoutURL;
			}
			set
			{
				FLogoutURL = value;
			}
		}

		public string AuthFormTemplate
		{
			get
			{
				return FAuthFormTemplate;
			}
			set
			{
				FAuthFormTemplate = value;
			}
		}

		public int LoginRequestSizeLimit
		{
			get
			{
				return FLoginRequestSizeLimit;
			}
			set
			{
				FLoginRequestSizeLimit = value;
			}
		}

		public int SessionTTL
		{
			get
			{
				return FSessionTTL;
			}
			set
			{
				FSessionTTL = value;
			}
		}

		public int TokenTTL
		{
			get
			{
				return FTokenTTL;
			}
			set
			{
				FTokenTTL = value;
			}
		}

		public string SessionCookieName
		{
			get
			{
				return FSessionCookieName;
			}
			set
			{
				FSessionCookieName = value;
			}
		}

		/// <summary>
		/// Read-only from outside; the authentication and OAuth2 code replaces it when new sessions
		/// are created.
		/// </summary>
		public TElHTTPSession CurrentSession
		{
			get
			{
				return FCurrentSession;
			}
		}

		public string AfterLogoutPage
		{
			get
			{
				return FAfterLogoutPage;
			}
			set
			{
				FAfterLogoutPage = value;
			}
		}

		public bool UseCSRFAttacksProtection
		{
			get
			{
				return FUseCSRFAttacksProtection;
			}
			set
			{
				FUseCSRFAttacksProtection = value;
			}
		}

		public string CSRFFieldName
		{
			get
			{
				return FCSRFFieldName;
			}
			set
			{
				FCSRFFieldName = value;
			}
		}


		public string AuthFormLoginFieldName
		{
			get
			{
				return FAuthFormLoginFieldName;
			}
			set
			{
				FAuthFormLoginFieldName = value;
			}
		}

		public string AuthFormPasswordFieldName
		{
			get
			{
				return FAuthFormPasswordFieldName;
			}
			set
			{
				FAuthFormPasswordFieldName = value;
			}
		}

		/// <summary>
		/// Login-form attempts per session before posts get 403; zero or less means no limit.
		/// </summary>
		public int MaxLoginAttempts
		{
			get
			{
				return FMaxLoginAttempts;
			}
			set
			{
				FMaxLoginAttempts = value;
			}
		}

		public bool UseOAuth2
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

		public TElHTTPOAuth2CustomApplicationStorage ApplicationInfoStorage
		{
			get
			{
				return FApplicationInfoStorage;
			}
			set
			{
				FApplicationInfoStorage = value;
			}
		}

		public string AuthorizationURL
		{
			get
			{
				return FAuthorizationURL;
			}
			set
			{
				FAuthorizationURL = value;
			}
		}

		public string TokenURL
		{
			get
			{
				return FTokenURL;
			}
			set
			{
				FTokenURL = value;
			}
		}

		public string ConfirmPageTemplate
		{
			get
			{
				return FConfirmPageTemplate;
			}
			set
			{
				FConfirmPageTemplate = value;
			}
		}

		public string AuthDenyURL
		{
			get
			{
				return FAuthDenyURL;
			}
			set
			{
				FAuthDenyURL = value;
			}
		}

		public string AuthAllowURL
		{
			get
			{
				return FAuthAllowURL;
			}
			set
			{
				FAuthAllowURL = value;
			}
		}

		public string AuthorizationDeniedPage
		{
			get
			{
				return FAuthorizationDeniedPage;
			}
			set
			{
				FAuthorizationDeniedPage = value;
			}
		}

		/// <summary>
		/// Must match the first word of client Authorization headers exactly for ExtractAccessToken
		/// to accept them.
		/// </summary>
		public string TokenType
		{
			get
			{
				return FTokenType;
			}
			set
			{
				FTokenType = value;
			}
		}

		/// <summary>
		/// Length of generated codes and tokens, in characters.
		/// </summary>
		public int TokenLength
		{
			get
			{
				return FTokenLength;
			}
			set
			{
				FTokenLength = value;
			}
		}

		public event SBUtils.TSBSendEvent OnSend
		{
			add
			{
				FOnSend = (SBUtils.TSBSendEvent)System.Delegate.Combine(FOnSend, value);
			}
			remove
			{
				FOnSend = (SBUtils.TSBSendEvent)System.Delegate.Remove(FOnSend, value);
			}
		}

		public event SBUtils.TSBReceiveEvent OnReceive
		{
			add
			{
				FOnReceive = (SBUtils.TSBReceiveEvent)System.Delegate.Combine(FOnReceive, value);
			}
			remove
			{
				FOnReceive = (SBUtils.TSBReceiveEvent)System.Delegate.Remove(FOnReceive, value);
			}
		}

		public event SBUtils.TSBDataEvent OnData
		{
			add
			{
				FOnData = (SBUtils.TSBDataEvent)System.Delegate.Combine(FOnData, value);
			}
			remove
			{
				FOnData = (SBUtils.TSBDataEvent)System.Delegate.Remove(FOnData, value);
			}
		}

		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection
		{
			add
			{
				FOnOpenConnection = (SBUtils.TSBOpenConnectionEvent)System.Delegate.Combine(FOnOpenConnection, value);
			}
			remove
			{
				FOnOpenConnection = (SBUtils.TSBOpenConnectionEvent)System.Delegate.Remove(FOnOpenConnection, value);
			}
		}

		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)System.Delegate.Combine(FOnCertificateValidate, value);
			}
			remove
			{
				FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)System.Delegate.Remove(FOnCertificateValidate, value);
			}
		}

		public event SBTypes.TNotifyEvent OnCiphersNegotiated
		{
			add
			{
				FOnCiphersNegotiated = (SBTypes.TNotifyEvent)System.Delegate.Combine(FOnCiphersNegotiated, value);
			}
			remove
			{
				FOnCiphersNegotiated = (SBTypes.TNotifyEvent)System.Delegate.Remove(FOnCiphersNegotiated, value);
			}
		}

		public event SBUtils.TSBErrorEvent OnSSLError
		{
			add
			{
				FOnSSLError = (SBUtils.TSBErrorEvent)System.Delegate.Combine(FOnSSLError, value);
			}
			remove
			{
				FOnSSLError = (SBUtils.TSBErrorEvent)System.Delegate.Remove(FOnSSLError, value);
			}
		}

		public event SBSSLCommon.TSBExtensionsReceivedEvent OnExtensionsReceived
		{
			add
			{
				FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)System.Delegate.Combine(FOnExtensionsReceived, value);
			}
			remove
			{
				FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)System.Delegate.Remove(FOnExtensionsReceived, value);
			}
		}

		public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared
		{
			add
			{
				FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)System.Delegate.Combine(FOnExtensionsPrepared, value);
			}
			remove
			{
				FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)System.Delegate.Remove(FOnExtensionsPrepared, value);
			}
		}

		public event SBSSLServer.TSBServerKeyNeededEvent OnKeyNeeded
		{
			add
			{
				FOnKeyNeeded = (SBSSLServer.TSBServerKeyNeededEvent)System.Delegate.Combine(FOnKeyNeeded, value);
			}
			remove
			{
				FOnKeyNeeded = (SBSSLServer.TSBServerKeyNeededEvent)System.Delegate.Remove(FOnKeyNeeded, value);
			}
		}

		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				FOnCloseConnection = (SBUtils.TSBCloseConnectionEvent)System.Delegate.Combine(FOnCloseConnection, value);
			}
			remove
			{
				FOnCloseConnection = (SBUtils.TSBCloseConnectionEvent)System.Delegate.Remove(FOnCloseConnection, value);
			}
		}

		public event SBSSLCommon.TSBRenegotiationStartEvent OnRenegotiationStart
		{
			add
			{
				FOnRenegotiationStart = (SBSSLCommon.TSBRenegotiationStartEvent)System.Delegate.Combine(FOnRenegotiationStart, value);
			}
			remove
			{
				FOnRenegotiationStart = (SBSSLCommon.TSBRenegotiationStartEvent)System.Delegate.Remove(FOnRenegotiationStart, value);
			}
		}

		public event SBSSLServer.TSBCertificateURLsEvent OnCertificateURLs
		{
			add
			{
				FOnCertificateURLs = (SBSSLServer.TSBCertificateURLsEvent)System.Delegate.Combine(FOnCertificateURLs, value);
			}
			remove
			{
				FOnCertificateURLs = (SBSSLServer.TSBCertificateURLsEvent)System.Delegate.Remove(FOnCertificateURLs, value);
			}
		}

		public event SBHTTPSCommon.TSBHTTPHeadersEvent OnPreparedHeaders
		{
			add
			{
				FOnPreparedHeaders = (SBHTTPSCommon.TSBHTTPHeadersEvent)System.Delegate.Combine(FOnPreparedHeaders, value);
			}
			remove
			{
				FOnPreparedHeaders = (SBHTTPSCommon.TSBHTTPHeadersEvent)System.Delegate.Remove(FOnPreparedHeaders, value);
			}
		}

		public event TSBHTTPRequestHeadersEvent OnRequestHeadersReceived
		{
			add
			{
				FOnRequestHeadersReceived = (TSBHTTPRequestHeadersEvent)System.Delegate.Combine(FOnRequestHeadersReceived, value);
			}
			remove
			{
				FOnRequestHeadersReceived = (TSBHTTPRequestHeadersEvent)System.Delegate.Remove(FOnRequestHeadersReceived, value);
			}
		}

		public event TSBHTTPAfterAuthorizationEvent OnAfterAuthorization
		{
			add
			{
				FOnAfterAuthorization = (TSBHTTPAfterAuthorizationEvent)System.Delegate.Combine(FOnAfterAuthorization, value);
			}
			remove
			{
				FOnAfterAuthorization = (TSBHTTPAfterAuthorizationEvent)System.Delegate.Remove(FOnAfterAuthorization, value);
			}
		}

		public event TSBHTTPRequestBodyEvent OnRequestBodyReceived
		{
			add
			{
				FOnRequestBodyReceived = (TSBHTTPRequestBodyEvent)System.Delegate.Combine(FOnRequestBodyReceived, value);
			}
			remove
			{
				FOnRequestBodyReceived = (TSBHTTPRequestBodyEvent)System.Delegate.Remove(FOnRequestBodyReceived, value);
			}
		}

		/// <summary>
		/// Required for Digest authentication, because a Digest check throws when no handler is
		/// attached.
		/// </summary>
		public event TSBGetUserDigestAuthInfoEvent OnGetUserDigestAuthInfo
		{
			add
			{
				FOnGetUserDigestAuthInfo = (TSBGetUserDigestAuthInfoEvent)System.Delegate.Combine(FOnGetUserDigestAuthInfo, value);
			}
			remove
			{
				FOnGetUserDigestAuthInfo = (TSBGetUserDigestAuthInfoEvent)System.Delegate.Remove(FOnGetUserDigestAuthInfo, value);
			}
		}

		/// <summary>
		/// Required for Basic, login-form and OAuth2 password logins, because those checks throw
		/// without it.
		/// </summary>
		public event TSBVerifyUserAuthInfoEvent OnVerifyUserAuthInfo
		{
			add
			{
				FOnVerifyUserAuthInfo = (TSBVerifyUserAuthInfoEvent)System.Delegate.Combine(FOnVerifyUserAuthInfo, value);
			}
			remove
			{
				FOnVerifyUserAuthInfo = (TSBVerifyUserAuthInfoEvent)System.Delegate.Remove(FOnVerifyUserAuthInfo, value);
			}
		}

		public event TSBHTTPBeforeWebSocketServerUsedEvent OnBeforeWebSocketServerUsed
		{
			add
			{
				FOnBeforeWebSocketServerUsed = (TSBHTTPBeforeWebSocketServerUsedEvent)System.Delegate.Combine(FOnBeforeWebSocketServerUsed, value);
			}
			remove
			{
				FOnBeforeWebSocketServerUsed = (TSBHTTPBeforeWebSocketServerUsedEvent)System.Delegate.Remove(FOnBeforeWebSocketServerUsed, value);
			}
		}

		public event TSBHTTPWebSocketConnectionEstablishedEvent OnWebSocketConnectionEstablished
		{
			add
			{
				FOnWebSocketConnectionEstablished = (TSBHTTPWebSocketConnectionEstablishedEvent)System.Delegate.Combine(FOnWebSocketConnectionEstablished, value);
			}
			remove
			{
				FOnWebSocketConnectionEstablished = (TSBHTTPWebSocketConnectionEstablishedEvent)System.Delegate.Remove(FOnWebSocketConnectionEstablished, value);
			}
		}

		public event TSBHTTPSessionCreateEvent OnSessionCreate
		{
			add
			{
				FOnSessionCreate = (TSBHTTPSessionCreateEvent)System.Delegate.Combine(FOnSessionCreate, value);
			}
			remove
			{
				FOnSessionCreate = (TSBHTTPSessionCreateEvent)System.Delegate.Remove(FOnSessionCreate, value);
			}
		}

		public event TSBHTTPSessionEvent OnSessionDestroy
		{
			add
			{
				FOnSessionDestroy = (TSBHTTPSessionEvent)System.Delegate.Combine(FOnSessionDestroy, value);
			}
			remove
			{
				FOnSessionDestroy = (TSBHTTPSessionEvent)System.Delegate.Remove(FOnSessionDestroy, value);
			}
		}

		public event TSBHTTPSessionEvent OnSessionUpdate
		{
			add
			{
				FOnSessionUpdate = (TSBHTTPSessionEvent)System.Delegate.Combine(FOnSessionUpdate, value);
			}
			remove
			{
				FOnSessionUpdate = (TSBHTTPSessionEvent)System.Delegate.Remove(FOnSessionUpdate, value);
			}
		}

		public event TSBHTTPSessionEvent OnAuthorizationDenied
		{
			add
			{
				FOnAuthorizationDenied = (TSBHTTPSessionEvent)System.Delegate.Combine(FOnAuthorizationDenied, value);
			}
			remove
			{
				FOnAuthorizationDenied = (TSBHTTPSessionEvent)System.Delegate.Remove(FOnAuthorizationDenied, value);
			}
		}

		public event TSBHTTPSessionEvent OnAuthenticationSucceed
		{
			add
			{
				FOnAuthenticationSucceed = (TSBHTTPSessionEvent)System.Delegate.Combine(FOnAuthenticationSucceed, value);
			}
			remove
			{
				FOnAuthenticationSucceed = (TSBHTTPSessionEvent)System.Delegate.Remove(FOnAuthenticationSucceed, value);
			}
		}

		public event TSBOAuth2GrantTypeRequestedEvent OnOAuth2PasswordGrantTypeRequested
		{
			add
			{
				FOnOAuth2PasswordGrantTypeRequested = (TSBOAuth2GrantTypeRequestedEvent)System.Delegate.Combine(FOnOAuth2PasswordGrantTypeRequested, value);
			}
			remove
			{
				FOnOAuth2PasswordGrantTypeRequested = (TSBOAuth2GrantTypeRequestedEvent)System.Delegate.Remove(FOnOAuth2PasswordGrantTypeRequested, value);
			}
		}

		public event TSBOAuth2GrantTypeRequestedEvent OnOAuth2ClientCredentialsGrantTypeRequested
		{
			add
			{
				FOnOAuth2ClientCredentialsGrantTypeRequested = (TSBOAuth2GrantTypeRequestedEvent)System.Delegate.Combine(FOnOAuth2ClientCredentialsGrantTypeRequested, value);
			}
			remove
			{
				FOnOAuth2ClientCredentialsGrantTypeRequested = (TSBOAuth2GrantTypeRequestedEvent)System.Delegate.Remove(FOnOAuth2ClientCredentialsGrantTypeRequested, value);
			}
		}
	}
}
