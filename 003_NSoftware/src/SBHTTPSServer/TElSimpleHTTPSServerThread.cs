using System;
using System.IO;
using SBUtils;
using SBStringList;
using SBSSLServer;
using SBTCPServer;
using SBHTTPSCommon;
using SBBaseClasses;

namespace SBHTTPSServer
{
	/// <summary>
	/// One connection of TElSimpleHTTPSServer: an HTTP(S) server engine over the accepted socket.
	/// A request body is kept in a stream (a temporary file in the owner's TempDir when one is
	/// set); once it is complete the owner's OnRequest handler may answer it with the
	/// SetResponse* calls, otherwise GET/HEAD are served from the document root (the home page
	/// for "/"). Users of the owner's list (or its OnAuthAttempt handler) authorize Basic/Digest
	/// requests; WebSocket upgrades are taken when the owner allows them.
	/// </summary>
	public class TElSimpleHTTPSServerThread : TElSimpleSSLServerThread
	{
		protected internal TElHTTPSServer FHTTPS;
		protected internal Stream FContentStream;
		protected internal TElHTTPServerRequestParams FRequest;
		protected internal string FRequestFilter = "";
		protected internal string FUsername = "";
		protected internal int FResponseStatus;
		protected internal TElStringList FResponseHeaders = new TElStringList();
		protected internal string FResponseContentType;
		protected internal byte[] FResponseBytes;
		protected internal Stream FResponseStream;
		protected internal bool FCloseResponseStream;

		private TElSimpleHTTPSServer GetHTTPSOwner()
		{
			return (object)FOwner as TElSimpleHTTPSServer;
		}

		protected internal override TElTransportControlBase CreateTransport()
		{
			FHTTPS = new TElHTTPSServer();
			return FHTTPS;
		}

		protected internal override TElSSLServer GetSSLServer()
		{
			return FHTTPS != null ? FHTTPS.SSLServer : null;
		}

		/// <summary>
		/// Copies the owner's TLS and HTTP settings into this connection's engine and hooks its
		/// events (the TLS engine is the one inside the HTTP server).
		/// </summary>
		protected internal override void Setup()
		{
			TElSimpleHTTPSServer owner = GetHTTPSOwner();
			TElSSLServer srv = FHTTPS.SSLServer;
			srv.Enabled = owner.UseTLS;
			srv.CertStorage = owner.CertStorage;
			srv.Configure(owner.FConfiguration);
			srv.Versions = owner.Versions;
			srv.Options = owner.Options;
			srv.RenegotiationAttackPreventionMode = owner.RenegotiationAttackPreventionMode;
			srv.ClientAuthentication = owner.ClientAuthentication;
			srv.AuthenticationLevel = owner.AuthenticationLevel;
			srv.ForceCertificateChain = owner.ForceCertificateChain;
			srv.IgnoreServerNameExtension = owner.IgnoreServerNameExtension;
			srv.SessionPool = owner.SessionPool;
			srv.ClientCertStorage = owner.ClientCertStorage;
			srv.KeyStorage = owner.KeyStorage;
			srv.Extensions.Assign(owner.Extensions);
			int i;
			for (i = 0; i <= 241; i++)
				srv[(short)i] = owner[(short)i];
			for (i = 1; i <= 30; i++)
				srv[i] = owner.get_ECCurves(i);
			for (i = 0; i <= 2; i++)
				srv.set_ECPoints(i, owner.get_ECPoints(i));
			srv.ECCurveType = owner.ECCurveType;
			srv.OnCertificateValidate += DoCertificateValidate;
			srv.OnError += DoSSLError;
			srv.OnCiphersNegotiated += DoCiphersNegotiated;

			FHTTPS.AllowKeepAlive = owner.AllowKeepAlive;
			FHTTPS.AuthRealm = owner.AuthRealm;
			FHTTPS.AuthBasic = owner.AuthBasic;
			FHTTPS.AuthDigest = owner.AuthDigest;
			FHTTPS.AuthDigestExpire = owner.AuthDigestExpire;
			FHTTPS.CloseConnectionOnUnauthorizedData = owner.CloseConnectionOnUnauthorizedData;
			FHTTPS.SendForbiddenAuto = owner.SendForbiddenAuto;
			FHTTPS.AllowOptionsResponseWithoutAuth = owner.AllowOptionsResponseWithoutAuth;
			FHTTPS.OnSend += DoSrvSend;
			FHTTPS.OnReceive += DoSrvReceive;
			FHTTPS.OnOpenConnection += DoSrvOpen;
			FHTTPS.OnCloseConnection += DoSrvClose;
			FHTTPS.OnRequestHeadersReceived += DoHeaders;
			FHTTPS.OnAfterAuthorization += DoAfterAuthorization;
			FHTTPS.OnData += DoBody;
			FHTTPS.OnRequestBodyReceived += DoRequest;
			FHTTPS.OnVerifyUserAuthInfo += DoVerifyUser;
			FHTTPS.OnGetUserDigestAuthInfo += DoDigestInfo;
			FHTTPS.OnWebSocketConnectionEstablished += DoWebSocketEstablished;
		}

		protected internal override void Cleanup()
		{
			ResetRequest();
			object tmp = FResponseHeaders;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FResponseHeaders = null;
			base.Cleanup();
		}

		private void ResetRequest()
		{
			if (FContentStream != null)
				FContentStream.Dispose();
			FContentStream = null;
			ResetResponse();
			FRequest = null;
		}

		private void ResetResponse()
		{
			if (FResponseStream != null && FCloseResponseStream)
				FResponseStream.Dispose();
			FResponseStream = null;
			FCloseResponseStream = false;
			FResponseBytes = null;
			FResponseContentType = "";
			FResponseStatus = 200;
			if (FResponseHeaders != null)
				FResponseHeaders.Clear();
		}

		protected internal void DoHeaders(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
		{
			TElSimpleHTTPSServer owner = GetHTTPSOwner();
			ResetRequest();
			FRequest = RequestInfo;
			FUsername = "";
			FRequestFilter = "";
			if (RequestInfo.Method == TSBHTTPMethod.hmCustom && !owner.AllowCustomRequests)
			{
				Accepted = false;
				return;
			}

			if (SBStrUtils.__Global.StringIsEmpty(owner.TempDir))
				FContentStream = new MemoryStream();
			else
				FContentStream = new FileStream(Path.Combine(owner.TempDir, Path.GetRandomFileName()), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
		}

		protected internal void DoAfterAuthorization(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
		{
			FUsername = RequestInfo.Username;
			if (!GetHTTPSOwner().AllowWebSockets && FHTTPS.CheckIfWebSocketRequest(RequestInfo))
				Accepted = false;
		}

		protected internal void DoBody(object Sender, byte[] Buffer)
		{
			if (FContentStream != null && Buffer != null)
				FContentStream.Write(Buffer, 0, Buffer.Length);
		}

		protected internal void DoVerifyUser(object Sender, TElHTTPServerRequestParams ReqParams, TSBHTTPAuthMechanism AuthMechanism, string Username, string AuthInfo, ref bool Accept)
		{
			TElSimpleHTTPSServer owner = GetHTTPSOwner();
			Accept = owner.Users.IsValidPassword(Username, AuthInfo);
			if (owner.FOnAuthAttempt != null)
				owner.FOnAuthAttempt(owner, ThreadId, Username, AuthInfo, ref Accept);
		}

		/// <summary>Digest: the user's HA1 first; its password only when HA1 is not known.</summary>
		protected internal void DoDigestInfo(object Sender, TElHTTPServerRequestParams ReqParams, string Username, bool PasswordExpected, ref string AuthInfo, ref bool Accept)
		{
			SBUsers.TElCustomUser user = GetHTTPSOwner().Users.FindUser(Username);
			Accept = user != null;
			if (user == null)
				return;
			if (PasswordExpected)
				AuthInfo = user.Password;
			else
				AuthInfo = user is TElHTTPSUser ? ((TElHTTPSUser)user).PasswordHA1 : "";
			if (AuthInfo == null)
				AuthInfo = "";
		}

		/// <summary>
		/// The whole request has arrived: the owner's OnRequest handler answers it, or the file
		/// named by the URL is sent.
		/// </summary>
		protected internal void DoRequest(object Sender, TElHTTPServerRequestParams RequestInfo)
		{
			TElSimpleHTTPSServer owner = GetHTTPSOwner();
			FRequest = RequestInfo;
			if (FContentStream != null)
				FContentStream.Position = 0;
			TElHTTPServerResponseParams response = new TElHTTPServerResponseParams();
			response.UseKeepAlive = owner.AllowKeepAlive;
			response.UseChunkedTransfer = owner.UseChunkedTransfer;
			response.UseCompression = owner.UseCompression;
			response.CompressionLevel = owner.CompressionLevel;
			ResetResponse();
			bool handled = false;
			if (owner.FOnRequest != null)
				owner.FOnRequest(owner, ThreadId, RequestInfo, response, ref handled);
			if (!handled)
				ServeFile(RequestInfo);
			SendResponse(RequestInfo, response);
		}

		private void ServeFile(TElHTTPServerRequestParams Request)
		{
			if (Request.Method != TSBHTTPMethod.hmGet && Request.Method != TSBHTTPMethod.hmHead)
			{
				FResponseStatus = 405;
				return;
			}

			string path = SBEncoding.__Global.URLDecode(TElHTTPUtils.RemoveURLParams(Request.URL), false);
			if (path == "" || path == "/")
				path = GetHTTPSOwner().HomePage;
			if (SBStrUtils.__Global.StringIndexOf(path, "..") >= 0)
			{
				FResponseStatus = 403;
				return;
			}

			Stream file = null;
			if (GetHTTPSOwner().FDiskFSAdapter.FileExists(path))
				file = GetHTTPSOwner().OpenFileStream(ThreadId, path);
			if (file == null)
			{
				FResponseStatus = 404;
				return;
			}

			FResponseStream = file;
			FCloseResponseStream = true;
		}

		private void SendResponse(TElHTTPServerRequestParams Request, TElHTTPServerResponseParams Response)
		{
			byte[] body = FResponseBytes;
			if (body == null && FResponseStream == null && FResponseStatus >= 400)
				body = SBStrUtils.__Global.StrToUTF8(FResponseStatus.ToString() + " " + __Global.GetDefaultReasonPhrase(FResponseStatus));
			Response.StatusCode = FResponseStatus;
			Response.ReasonPhrase = __Global.GetDefaultReasonPhrase(FResponseStatus);
			if (!SBStrUtils.__Global.StringIsEmpty(FResponseContentType))
				Response.ContentType = FResponseContentType;
			TElHTTPUtils.MergeHeaders(FResponseHeaders, Response.CustomHeaders);
			if (FResponseStream != null)
				Response.ContentLength = FResponseStream.CanSeek ? FResponseStream.Length - FResponseStream.Position : -1;
			else
				Response.ContentLength = body == null ? 0 : body.Length;
			FHTTPS.SendResponseHeaders(Request, Response);
			if (Request.Method != TSBHTTPMethod.hmHead)
			{
				if (FResponseStream != null)
					FHTTPS.SendResponseData(FResponseStream);
				else if (body != null && body.Length > 0)
					FHTTPS.SendResponseData(body);
			}
			FHTTPS.ResponseComplete();
			ResetResponse();
		}

		protected internal void DoWebSocketEstablished(object Sender, SBWebSocketServer.TElWebSocketServer WSServer)
		{
			// from now on the connection carries WebSocket frames, which the WebSocket server reads
			ResetRequest();
			WSServer.OnBinaryData += (object S, byte[] Buffer, bool Last) =>
			{
				if (GetHTTPSOwner().FOnWebSocketBinaryData != null)
					GetHTTPSOwner().FOnWebSocketBinaryData(GetHTTPSOwner(), ThreadId, Buffer, Last);
			};
			WSServer.OnTextData += (object S, string Text, bool Last) =>
			{
				if (GetHTTPSOwner().FOnWebSocketTextData != null)
					GetHTTPSOwner().FOnWebSocketTextData(GetHTTPSOwner(), ThreadId, Text, Last);
			};
			WSServer.OnPong += (object S) =>
			{
				if (GetHTTPSOwner().FOnWebSocketPong != null)
					GetHTTPSOwner().FOnWebSocketPong(GetHTTPSOwner(), ThreadId);
			};
			WSServer.OnCloseConnection += (object S, bool Remote, int CloseDescription) =>
			{
				if (GetHTTPSOwner().FOnWebSocketCloseConnection != null)
					GetHTTPSOwner().FOnWebSocketCloseConnection(GetHTTPSOwner(), ThreadId, Remote, CloseDescription);
			};
		}

		private SBWebSocketServer.TElWebSocketServer GetWS()
		{
			if (FHTTPS.FWSServer == null)
				throw new EElSimpleHTTPSServerError("No WebSocket connection");
			return FHTTPS.FWSServer;
		}

		public Stream GetRequestStream()
		{
			if (FContentStream != null)
				FContentStream.Position = 0;
			return FContentStream;
		}

		public byte[] GetRequestBytes()
		{
			if (FContentStream == null)
				return SBUtils.__Global.EmptyArray();
			byte[] result = new byte[FContentStream.Length];
			FContentStream.Position = 0;
			int done = 0;
			while (done < result.Length)
			{
				int read = FContentStream.Read(result, done, result.Length - done);
				if (read <= 0)
					break;
				done += read;
			}
			return result;
		}

		public string GetRequestString()
		{
			return SBStrUtils.__Global.UTF8ToStr(GetRequestBytes());
		}

		public string GetRequestHeader(string Header)
		{
			return FRequest == null ? "" : TElHTTPUtils.GetHeaderByName(FRequest.CustomHeaders, Header);
		}

		public bool SetResponseHeader(string Header, string Value)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Header) || SBStrUtils.__Global.StringIndexOf(Header, ':') >= 0)
				return false;
			TElHTTPUtils.SetHeaderByName(FResponseHeaders, Header, Value);
			return true;
		}

		public void SetResponseString(string Data, string ContentType)
		{
			SetResponseBytes(SBStrUtils.__Global.StrToUTF8(Data), SBStrUtils.__Global.StringIsEmpty(ContentType) ? "text/plain; charset=utf-8" : ContentType);
		}

		public void SetResponseBytes(byte[] Data, string ContentType)
		{
			SetResponseStream(null, false, ContentType);
			FResponseBytes = Data;
		}

		public void SetResponseFile(string FilePath, string ContentType)
		{
			Stream file = GetHTTPSOwner().OpenFileStream(ThreadId, FilePath);
			if (file == null)
				throw new EElSimpleHTTPSServerError("Cannot open the response file");
			SetResponseStream(file, true, ContentType);
		}

		public void SetResponseStream(Stream Data, bool CloseStream, string ContentType)
		{
			if (FResponseStream != null && FCloseResponseStream && FResponseStream != Data)
				FResponseStream.Dispose();
			FResponseStream = Data;
			FCloseResponseStream = CloseStream;
			FResponseBytes = null;
			FResponseContentType = ContentType;
		}

		public void SetResponseStatus(int StatusCode)
		{
			FResponseStatus = StatusCode;
		}

		public void SetRequestFilter(string Filter)
		{
			FRequestFilter = Filter;
		}

		public void SendWSData(byte[] Buf)
		{
			GetWS().SendData(Buf);
		}

		public void SendWSData(Stream Strm)
		{
			GetWS().SendData(Strm);
		}

		public void SendWSText(string Text)
		{
			GetWS().SendText(Text);
		}

		public void SendWSPing()
		{
			GetWS().Ping();
		}

		public TElHTTPServerRequestParams Request
		{
			get { return FRequest; }
		}

		public TElHTTPSServer HTTPSServer
		{
			get { return FHTTPS; }
		}

		public string Username
		{
			get { return FUsername; }
		}

		public string RequestFilter
		{
			get { return FRequestFilter; }
		}
	}
}
