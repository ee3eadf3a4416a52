using System;
using SBStringList;
using SBHTTPSCommon;

namespace SBHTTPSServer
{
	public partial class TElHTTPSServer
	{
		private static readonly byte[] HeaderEnd = new byte[] { 13, 10, 13, 10 };
		private static readonly byte[] LineEnd = new byte[] { 13, 10 };

		/// <summary>
		/// Reads a request head. Buffer holds the Size received bytes from its start (ProcessRawData's
		/// copy of its data from Index on). While the blank line that ends the head has not arrived
		/// the result is 0 and nothing is consumed; otherwise the head (request line, header fields)
		/// fills FCurrentRequestParams, the request passes the session, login/OAuth2, authorization
		/// and WebSocket steps, the connection moves to the body stage, and the result is Index plus
		/// the length of the head (blank line included). A malformed head is answered with 400.
		/// </summary>
		protected internal int ParseHeader(byte[] Buffer, int Index, int Size)
		{
			int headEnd = SBStrUtils.__Global.SBPos(HeaderEnd, Buffer, 0);
			if ((headEnd < 0) || (headEnd + 4 > Size))
				return 0;

			int result = Index + headEnd + 4;
			int lineEnd = SBStrUtils.__Global.SBPos(LineEnd, Buffer, 0);
			string requestLine = SBUtils.__Global.StringOfBytes(Buffer, 0, lineEnd);
			TElHTTPServerRequestParams req = FCurrentRequestParams;
			FFireOnBodyEvent = true;
			FCollectReceivedData = false;
			InitializeRequestFields();

			if (!ParseRequestLine(requestLine))
			{
				SendStatusCode(400);
				return result;
			}

			byte[] headers = null;
			if (headEnd > lineEnd)
			{
				SBUtils.__Global.SetLength(ref headers, headEnd - lineEnd - 2);
				SBUtils.__Global.SBMove(Buffer, lineEnd + 2, headers, 0, headers.Length);
				SplitHeaders(headers, LineEnd);
				req.FRawHeaders = SBUtils.__Global.StringOfBytes(headers);
			}
			else
			{
				req.CustomHeaders.Clear();
				req.FRawHeaders = "";
			}

			if (!ApplyRequestHeaders())
			{
				SendStatusCode(400);
				return result;
			}

			if (req.FInvalidTransferEnc)
			{
				SendStatusCode(501);
				return result;
			}

			// authorization is asked for when the server has a mechanism on; handlers may change it
			req.RequireAuth = FAuthBasic || FAuthDigest || FAuthWebForm;
			if (req.FMethod == TSBHTTPMethod.hmOptions && FAllowOptionsResponseWithoutAuth)
				req.SkipAuth = true;

			string path = RemoveURLParams(req.URL);
			if (FSessionManager != null)
			{
				AttachSession();
				req.Session = FCurrentSession;
				if (FAuthWebForm && SBStrUtils.__Global.StringEquals(path, FLogoutURL))
				{
					DoSessionDestroy(req, FCurrentSession);
					FSessionManager.Remove(FCurrentSession);
					FCurrentSession = null;
					req.Session = null;
					SendRedirectTo(FAfterLogoutPage);
					return result;
				}

				if ((FAuthWebForm && SBStrUtils.__Global.StringEquals(path, FLoginURL) && req.FMethod == TSBHTTPMethod.hmPost) ||
					(FUseOAuth2 && SBStrUtils.__Global.StringEquals(path, FTokenURL) && req.FMethod == TSBHTTPMethod.hmPost))
				{
					// the form fields (or token request) come in the body: DoRequestBodyReceived reads them
					FCollectReceivedData = true;
					req.SkipAuth = true;
				}
			}

			bool accept = true;
			DoRequestHeadersReceived(req, ref accept);
			if (!accept)
			{
				if (FSendForbiddenAuto)
					SendStatusCode(403);
				return result;
			}

			if (FUseOAuth2 && FSessionManager != null && SBStrUtils.__Global.StringEquals(path, FAuthorizationURL))
			{
				ProcessOAuth2Request();
				return result;
			}

			if (req.RequireOAuth2 && !req.SkipAuth)
			{
				string token;
				TElHTTPSession tokenSession = null;
				if (ExtractAccessToken(req, out token) && FSessionManager != null)
					tokenSession = FSessionManager.FindByAccessToken(token);
				if (tokenSession == null || tokenSession.IsAccessTokenExpired())
				{
					DoAuthorizationDenied(req, tokenSession);
					SendStatusCode(401);
					return result;
				}
				FCurrentSession = tokenSession;
				req.Session = tokenSession;
				req.Authenticated = true;
			}
			else
			{
				if (!CheckAuthorization())
				{
					DoAuthorizationDenied(req, FCurrentSession);
					return result;
				}
				req.Authenticated = req.RequireAuth && !req.SkipAuth;
			}

			accept = true;
			DoAfterAuthorization(req, ref accept);
			if (FCurrentRequestParams == null || FCurrentRequestParams != req)
				return result;
			if (!accept)
			{
				if (FSendForbiddenAuto)
					SendStatusCode(403);
				return result;
			}

			req.FWebSocketRequest = CheckIfWebSocketRequest(req);
			if (req.FWebSocketRequest)
			{
				StartWebSocket(req);
				return result;
			}

			FConnStage = TSBHTTPServerConnStage.csBody;
			if ((req.ContentLength < 0) && (!req.Chunked))
				req.ContentLength = 0;
			return result;
		}

		/// <summary>"METHOD SP request-target SP HTTP/1.x": method, URL and version; false if malformed.</summary>
		private bool ParseRequestLine(string Line)
		{
			string[] parts = SBStrUtils.__Global.StringSplit(SBStrUtils.__Global.StringTrim(Line), ' ', true);
			if ((parts == null) || (parts.Length != 3) || (parts[1].Length == 0))
				return false;

			TElHTTPServerRequestParams req = FCurrentRequestParams;
			string version = SBStrUtils.__Global.StringToUpper(parts[2]);
			if (version == "HTTP/1.1")
				req.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			else if (version == "HTTP/1.0")
				req.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP10;
			else
				return false;

			req.FMethodStr = parts[0];
			req.CustomMethod = "";
			switch (parts[0])
			{
				case "GET": req.Method = TSBHTTPMethod.hmGet; break;
				case "POST": req.Method = TSBHTTPMethod.hmPost; break;
				case "HEAD": req.Method = TSBHTTPMethod.hmHead; break;
				case "OPTIONS": req.Method = TSBHTTPMethod.hmOptions; break;
				case "DELETE": req.Method = TSBHTTPMethod.hmDelete; break;
				case "TRACE": req.Method = TSBHTTPMethod.hmTrace; break;
				case "PUT": req.Method = TSBHTTPMethod.hmPut; break;
				case "CONNECT": req.Method = TSBHTTPMethod.hmConnect; break;
				default:
					req.Method = TSBHTTPMethod.hmCustom;
					req.CustomMethod = parts[0];
					break;
			}

			req.URL = parts[1];
			return true;
		}

		/// <summary>
		/// Fills the request parameters from the header fields split into CustomHeaders; false for a
		/// field without a colon, a bad Content-Length or Content-Range.
		/// </summary>
		private bool ApplyRequestHeaders()
		{
			TElHTTPServerRequestParams req = FCurrentRequestParams;
			bool connectionSet = false;
			int i;
			for (i = 0; i < req.CustomHeaders.Count; i++)
			{
				string line = req.CustomHeaders[i];
				int colon = SBStrUtils.__Global.StringIndexOf(line, ':');
				if (colon <= 0)
					return false;

				string name = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(line, 0, colon)));
				string value = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(line, colon + 1));
				switch (name)
				{
					case "HOST": req.Host = value; break;
					case "CONNECTION": req.Connection = value; connectionSet = true; break;
					case "CONTENT-TYPE": req.ContentType = value; break;
					case "CONTENT-LENGTH":
						long len;
						if (!long.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out len))
							return false;
						req.ContentLength = len;
						break;
					case "TRANSFER-ENCODING":
						req.FTransferEncSet = true;
						ParseHeaderTransferEncoding(value);
						break;
					case "CONTENT-ENCODING":
						// a compressed request body is decoded by the request's compressed processor
						string coding = SBStrUtils.__Global.StringToUpper(value);
						if (coding == "GZIP" || coding == "X-GZIP")
							req.FGZipped = true;
						else if (coding == "DEFLATE")
							req.FDeflated = true;
						else if (coding != "IDENTITY")
							req.FInvalidTransferEnc = true;
						break;
					case "ACCEPT-ENCODING": ParseHeaderAcceptEncoding(value); break;
					case "TE":
						req.FAcceptChunked = SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToUpper(value), "CHUNKED") >= 0;
						break;
					case "AUTHORIZATION": req.Authorization = value; break;
					case "COOKIE": ParseHeaderCookie(value); break;
					case "EXPECT":
						req.Expects100Continue = SBStrUtils.__Global.StringEquals(value, "100-continue", true);
						break;
					case "RANGE": ParseHeaderRange(value); break;
					case "CONTENT-RANGE":
						if (!ParseHeaderContentRange(value))
							return false;
						break;
					case "ACCEPT": req.Accept = value; break;
					case "ACCEPT-CHARSET": req.AcceptCharset = value; break;
					case "ACCEPT-LANGUAGE": req.AcceptLanguage = value; break;
					case "FROM": req.From = value; break;
					case "REFERER": req.Referer = value; break;
					case "USER-AGENT": req.UserAgent = value; break;
					case "IF-MATCH": req.IfMatch = value; break;
					case "IF-NONE-MATCH": req.IfNoneMatch = value; break;
					case "IF-MODIFIED-SINCE": req.IfModifiedSince = TElHTTPUtils.HTTPTimeToDateTime(value); break;
					case "IF-UNMODIFIED-SINCE": req.IfUnmodifiedSince = TElHTTPUtils.HTTPTimeToDateTime(value); break;
					case "DATE": req.Date = TElHTTPUtils.HTTPTimeToDateTime(value); break;
					default: break;
				}
			}

			if (req.FChunked)
				req.ContentLength = -1;
			req.FCompressed = req.FGZipped || req.FDeflated;
			if (req.FCompressed)
			{
				FReqCompressedProcessor.Gzipped = req.FGZipped;
				FReqCompressedProcessor.Deflated = req.FDeflated && !req.FGZipped;
			}

			// HTTP/1.1 keeps the connection unless told to close; HTTP/1.0 only when asked to keep it
			string conn = connectionSet ? SBStrUtils.__Global.StringToUpper(req.Connection) : "";
			if (req.HTTPVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP11)
				req.KeepAlive = SBStrUtils.__Global.StringIndexOf(conn, "CLOSE") < 0;
			else
				req.KeepAlive = SBStrUtils.__Global.StringIndexOf(conn, "KEEP-ALIVE") >= 0;
			if (!connectionSet)
				req.Connection = "";
			return true;
		}

		/// <summary>
		/// The session of the request's session cookie, or a new one (with its Set-Cookie kept in
		/// FCurrentCookie for the next response) when there is none or it has expired.
		/// </summary>
		private void AttachSession()
		{
			string sessionID;
			TElHTTPSession session = null;
			if (ExtractSessionID(FCurrentRequestParams, out sessionID))
				session = FSessionManager.FindBySessionID(sessionID);
			if ((session != null) && session.IsExpired())
			{
				DoSessionDestroy(FCurrentRequestParams, session);
				FSessionManager.Remove(session);
				session = null;
			}

			if (session != null)
			{
				FCurrentSession = session;
				DoSessionUpdate(FCurrentRequestParams, session);
				return;
			}

			session = new TElHTTPSession();
			session.Generate(FSessionTTL);
			string cookie = FSessionCookieName + "=" + session.SessionID + "; Path=/";
			if (FSessionTTL > 0)
				cookie = cookie + "; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(session.Expires);
			FSessionManager.Add(session);
			FCurrentSession = session;
			FCurrentCookie = cookie;
			DoSessionCreate(FCurrentRequestParams, session, cookie);
		}

		/// <summary>
		/// Answers an RFC 6455 upgrade request with 101 (Sec-WebSocket-Accept from the client's key),
		/// hands the connection to a WebSocket server on the same transport, and from then on passes
		/// the raw data through (csTunnel).
		/// </summary>
		private void StartWebSocket(TElHTTPServerRequestParams Req)
		{
			if (FWSServer == null)
				FWSServer = new SBWebSocketServer.TElWebSocketServer(FServer);
			DoBeforeWebSocketServerUsed();
			TElHTTPServerResponseParams response = new TElHTTPServerResponseParams();
			response.StatusCode = 101;
			response.ReasonPhrase = __Global.GetDefaultReasonPhrase(101);
			response.WebSocketResponse = true;
			response.UseKeepAlive = true;
			response.UseChunkedTransfer = false;
			response.CustomHeaders.Add("Sec-WebSocket-Accept: " + SBWebSocketCommon.TElWebSocketBase.CreateWebSocketAccept(TElHTTPUtils.GetHeaderByName(Req.CustomHeaders, "Sec-WebSocket-Key")));
			SendResponseHeaders(Req, response);
			FConnStage = TSBHTTPServerConnStage.csTunnel;
			DoWebSocketConnectionEstablished();
		}
	}
}
