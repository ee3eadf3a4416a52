using System;
using System.IO;


namespace nsoftware.SecureBlackbox
{
	/// <summary>Server events of a TLS server component (accept, connect, data, TLS, errors) its core raises.</summary>
	public interface IServerEvents : sbx200ca
	{
	}

	/// <summary>A component as its core's owner for supercore interceptions.</summary>
	public interface IComponentEvents : sbx200p
	{
	}

	/// <summary>Events of Httpserver the HTTP server core raises, beyond the TLS server's.</summary>
	public interface IHttpserverEvents : sbx200ca
	{
		void FireAuthAttempt(long connectionID, string username, string password, bool[] allow);
		void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled);
		void FireDeleteRequest(long connectionID, string URI, bool[] handled);
		void FireFileError(long connectionID, string fileName, int errorCode);
		void FireGetRequest(long connectionID, string URI, bool[] handled);
		void FireHeadRequest(long connectionID, string URI, bool[] handled);
		void FireOptionsRequest(long connectionID, string URI, bool[] handled);
		void FirePatchRequest(long connectionID, string URI, bool[] handled);
		void FirePostRequest(long connectionID, string URI, bool[] handled);
		void FirePutRequest(long connectionID, string URI, bool[] handled);
		void FireTraceRequest(long connectionID, string URI, bool[] handled);
	}

	/// <summary>The members Httpserver reaches through the interface.</summary>
	public interface IHttpServerCore
	{
		void SetPort(int value);
		void DropClient(long connectionId, bool forced);
	}

	/// <summary>The component-level answers that need no core (the node ID of this machine).</summary>
	public static class RootComponent
	{
		public static string GetNodeID()
		{
			return sbx200d.a();
		}
	}

	/// <summary>The component's report of an exception thrown by its own event handler, handed to the core.</summary>
	public static class HttpServerCoreAccess
	{
		public static void ReportHandlerError(this sbx200t core, sbx200n error)
		{
			core.a(error);
		}
	}

	/// <summary>
	/// HTTP server core of Httpserver: the HTTP server core base (sbx200cb: the TLS server core whose listener is the
	/// library's simple HTTPS server) under the GetXxx/SetXxx names the component calls. A complete request goes to
	/// the component's event of its method (GET/POST/PUT/DELETE/HEAD/OPTIONS/TRACE, PATCH, any other as a custom
	/// request); the handler answers it with the SetResponse* calls, and a request no handler took is left to the
	/// listener (which serves GET/HEAD from the document root). The user accounts are the base's (the listener's
	/// users); an authentication attempt goes to the component with the listener's verdict.
	/// </summary>
	public class HttpServerCore : sbx200cb, IHttpServerCore
	{
		public HttpServerCore(object owner, object options) : base(owner, options)
		{
		}

		public override void cj()
		{
			base.cj();
		}

		protected override SBSSLServer.TElSimpleSSLServer an()
		{
			SBSSLServer.TElSimpleSSLServer server = base.an();
			// methods other than the standard ones (PATCH among them) reach the request handler only with this flag
			bqz.AllowCustomRequests = true;
			return server;
		}

		protected override void a8()
		{
			base.a8();
			bqz.OnFileError += new SBHTTPSServer.TSBSimpleHTTPSServerFileErrorEvent(this.FileError);
		}

		private IHttpserverEvents Events
		{
			get { return bre as IHttpserverEvents; }
		}

		protected override void a1(object sender, long connectionId, string username, string password, ref bool allow)
		{
			IHttpserverEvents events = Events;
			if (events != null)
			{
				bool[] box = sbx200jo.b(allow);
				events.FireAuthAttempt(connectionId, username, password, box);
				allow = sbx200jo.a(box);
			}
		}

		protected override void a2(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
		{
			IHttpserverEvents events = Events;
			if (events == null)
			{
				base.a2(sender, connectionId, request, response, ref handled);
				return;
			}
			bool[] box = sbx200jo.b(handled);
			string uri = request.URL;
			switch (request.Method)
			{
				case SBHTTPSCommon.TSBHTTPMethod.hmGet:
					events.FireGetRequest(connectionId, uri, box);
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmPost:
					events.FirePostRequest(connectionId, uri, box);
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmPut:
					events.FirePutRequest(connectionId, uri, box);
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmDelete:
					events.FireDeleteRequest(connectionId, uri, box);
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmHead:
					events.FireHeadRequest(connectionId, uri, box);
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmOptions:
					events.FireOptionsRequest(connectionId, uri, box);
					break;
				case SBHTTPSCommon.TSBHTTPMethod.hmTrace:
					events.FireTraceRequest(connectionId, uri, box);
					break;
				default:
					string method = request.CustomMethod;
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PATCH"))
					{
						events.FirePatchRequest(connectionId, uri, box);
					}
					else
					{
						events.FireCustomRequest(connectionId, uri, method, box);
					}
					break;
			}
			handled = sbx200jo.a(box);
		}

		private void FileError(object sender, long connectionId, string fileName, int errorCode)
		{
			IHttpserverEvents events = Events;
			if (events != null)
			{
				events.FireFileError(connectionId, fileName, errorCode);
			}
		}

		public void Start()
		{
			this.ap();
		}

		public void Stop()
		{
			this.aq();
		}

		// ---- listener settings ----
		public bool GetActive() { return this.am(); }
		public string GetHost() { return this.ao(); }
		public void SetHost(string value) { this.l(value); }
		public int GetPort() { return this.at(); }
		public void SetPort(int value) { this.e(value); }
		public int GetBoundPort() { return this.au(); }
		public int GetPortRangeFrom() { return this.ay(); }
		public void SetPortRangeFrom(int value) { this.f(value); }
		public int GetPortRangeTo() { return this.az(); }
		public void SetPortRangeTo(int value) { this.g(value); }
		public int GetSessionTimeout() { return this.a0(); }
		public void SetSessionTimeout(int value) { this.i(value); }
		public int GetHandshakeTimeout() { return this.a1(); }
		public void SetHandshakeTimeout(int value) { this.j(value); }
		public bool GetUseTLS() { return this.ax(); }
		public void SetUseTLS(bool value) { this.f(value); }
		public string GetWebsiteName() { return this.@as(); }
		public void SetWebsiteName(string value) { this.m(value); }
		public int GetErrorOrigin() { return this.a6(); }
		public void SetErrorOrigin(int value) { this.k(value); }
		public int GetErrorSeverity() { return this.a7(); }
		public void SetErrorSeverity(int value) { this.l(value); }
		public sbx200u GetServerCertificates() { return this.aw(); }
		public void SetServerCertificates(sbx200u value) { this.c(value); }
		public sbx200ag GetTLSSettings() { return this.a2(); }
		public sbx200af GetSocketSettings() { return this.a3(); }
		public sbx200ab GetExternalCrypto() { return this.bc(); }
		public sbx200bn GetPinnedClient() { return this.a9(); }
		public sbx200u GetPinnedClientChain() { return this.bb(); }
		// the user accounts and the authentication settings are the HTTP server base's (kept on the listener)
		public sbx200ap GetUsers() { return this.y(); }
		public void SetUsers(sbx200ap value) { this.a(value); }

		// ---- HTTP settings (the listener's own) ----
		public bool GetAllowKeepAlive() { return bqz.AllowKeepAlive; }
		public void SetAllowKeepAlive(bool value) { bqz.AllowKeepAlive = value; }
		public bool GetAuthBasic() { return this.ad(); }
		public void SetAuthBasic(bool value) { this.b(value); }
		public bool GetAuthDigest() { return this.ae(); }
		public void SetAuthDigest(bool value) { this.c(value); }
		public int GetAuthDigestExpire() { return this.ah(); }
		public void SetAuthDigestExpire(int value) { this.c(value); }
		public string GetAuthRealm() { return this.ab(); }
		public void SetAuthRealm(string value) { this.k(value); }
		public int GetCompressionLevel() { return bqz.CompressionLevel; }
		public void SetCompressionLevel(int value) { bqz.CompressionLevel = value; }
		public string GetDocumentRoot() { return bqz.DocumentRoot; }
		public void SetDocumentRoot(string value) { bqz.DocumentRoot = value; }
		public string GetTempDir() { return bqz.TempDir; }
		public void SetTempDir(string value) { bqz.TempDir = value; }
		public bool GetUseChunkedTransfer() { return bqz.UseChunkedTransfer; }
		public void SetUseChunkedTransfer(bool value) { bqz.UseChunkedTransfer = value; }
		public bool GetUseCompression() { return bqz.UseCompression; }
		public void SetUseCompression(bool value) { bqz.UseCompression = value; }

		// ---- connections ----
		public string ListClients() { return this.br(); }
		public void PinClient(long connectionId) { this.f(connectionId); }

		public void DropClient(long connectionId, bool forced)
		{
			this.a(connectionId, forced);
		}

		// ---- the request being served and its answer ----
		public byte[] GetRequestBytes(long connectionId) { return bqz.GetRequestBytes(connectionId); }
		public string GetRequestHeader(long connectionId, string headerName) { return bqz.GetRequestHeader(connectionId, headerName); }
		public string GetRequestString(long connectionId) { return bqz.GetRequestString(connectionId); }
		public string GetRequestUsername(long connectionId) { return bqz.GetRequestUsername(connectionId); }

		/// <summary>Copies the request body (or its selected part) into the stream.</summary>
		public void GetRequestStream(long connectionId, Stream outputStream)
		{
			HTTPServerCoreHelpers.a(bqz, connectionId, outputStream);
		}

		public void SetResponseBytes(long connectionId, byte[] bytes, string contentType) { bqz.SetResponseBytes(connectionId, bytes, contentType); }
		public void SetResponseFile(long connectionId, string fileName, string contentType) { bqz.SetResponseFile(connectionId, fileName, contentType); }
		public bool SetResponseHeader(long connectionId, string headerName, string value) { return bqz.SetResponseHeader(connectionId, headerName, value); }
		public void SetResponseStatus(long connectionId, int statusCode) { bqz.SetResponseStatus(connectionId, statusCode); }
		public void SetResponseStream(long connectionId, Stream dataStream, bool closeStream, string contentType) { bqz.SetResponseStream(connectionId, dataStream, closeStream, contentType); }
		public void SetResponseString(long connectionId, string dataStr, string contentType) { bqz.SetResponseString(connectionId, dataStr, contentType); }

		public override sbx200t.lj cd()
		{
			return HttpServerCore.Registration.a;
		}

		public class Registration : sbx200cb.mu
		{
			new public static readonly HttpServerCore.Registration a;

			protected Registration()
			{
			}

			static Registration()
			{
				a = new HttpServerCore.Registration();
			}

			public override Type ce()
			{
				return typeof(HttpServerCore);
			}

			public override object cf(object owner, object options)
			{
				return new HttpServerCore(owner, options);
			}
		}
	}
}
