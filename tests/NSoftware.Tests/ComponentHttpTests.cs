using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentHttpTests
	{
		// Reaches the core's request handler as the listener does once a request is complete.
		sealed class HttpServerCoreProbe : HttpServerCore
		{
			public HttpServerCoreProbe(object owner) : base(owner, null)
			{
			}

			public bool Dispatch(SBHTTPSCommon.TSBHTTPMethod method, string customMethod, string url)
			{
				var request = new SBHTTPSServer.TElHTTPServerRequestParams();
				request.Method = method;
				request.CustomMethod = customMethod;
				request.URL = url;
				bool handled = false;
				a2(this, 7, request, null, ref handled);
				return handled;
			}
		}

		// Hands the core each response head as the HTTPS engine does, one per response of a redirect chain.
		sealed class HttpClientCoreProbe : sbx200b4
		{
			public HttpClientCoreProbe() : base(null, null)
			{
			}

			public void Receive(params string[] lines)
			{
				var headers = new SBStringList.TElStringList();
				foreach (string line in lines)
					headers.Add(line);
				a(this, headers);
			}
		}

		// Feeds received bytes to the HTTPS server engine as its TLS layer would, and asks it for a
		// code on a visitor's behalf.
		sealed class HttpsServerProbe : SBHTTPSServer.TElHTTPSServer
		{
			public void Receive(string text) { IntDoData(this, System.Text.Encoding.ASCII.GetBytes(text)); }
			public void RequestCode(SBHTTPSServer.TElHTTPSession session, string clientID)
			{
				var request = new SBStringList.TElStringList();
				request.Add("client_id=" + clientID);
				FCurrentSession = session;
				FCurrentRequestParams = new SBHTTPSServer.TElHTTPServerRequestParams();
				ProcessOAuth2CodeRequest(request);
			}
		}

		[Fact]
		public void OAuth2AuthorizationCodeIsExchangedForTokensOnceByTheClientItWasIssuedTo()
		{
			var sessions = new SBHTTPSServer.TElHTTPMemorySessionManager();
			var apps = new SBHTTPSServer.TElHTTPOAuth2MemoryApplicationStorage();
			foreach (string id in new[] { "app1", "app2" })
			{
				var app = new SBHTTPSServer.TElHTTPOAuth2ApplicationInfo(id, "");
				app.ClientID = id;
				app.ClientSecret = "s-" + id;
				apps.Add(app);
			}
			var session = new SBHTTPSServer.TElHTTPSession();
			sessions.Add(session);
			Func<HttpsServerProbe> server = () => new HttpsServerProbe { SessionManager = sessions, ApplicationInfoStorage = apps, UseOAuth2 = true };
			// the confirmation page, like every answer, goes out through the licence-gated response path
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => server().RequestCode(session, "app1"));
			string code = session.AuthCode;

			// each token request on a new connection; the token expiry is set only when tokens are issued
			Action<string, string> exchange = (clientID, authCode) =>
			{
				string form = "grant_type=authorization_code&code=" + authCode + "&client_id=" + clientID + "&client_secret=s-" + clientID;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => server().Receive("POST /token HTTP/1.1\r\nHost: a\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + form.Length + "\r\n\r\n" + form));
			};
			// another registered client's exchange issues nothing
			exchange("app2", code);
			Assert.True(SBUtils.__Global.IsEmptyDateTime(session.TokenExpires));
			exchange("app1", code);
			Assert.False(SBUtils.__Global.IsEmptyDateTime(session.TokenExpires));
			// the same code again, or no code at all, issues nothing
			session.TokenExpires = SBUtils.__Global.EmptyDateTime();
			exchange("app1", code);
			exchange("app1", "");
			Assert.True(SBUtils.__Global.IsEmptyDateTime(session.TokenExpires));
		}

		[Fact]
		public void ResponseHeadersAfterARedirectAreThoseOfTheFinalResponse()
		{
			var core = new HttpClientCoreProbe();
			core.Receive("Location: http://127.0.0.1/final", "Content-Type: text/html", "Set-Cookie: a=1");
			core.Receive("Content-Length: 2", "Content-Type: application/json");
			Assert.Equal("application/json", core.ck().a("Content-Type"));
			Assert.Equal("", core.ck().a("Set-Cookie"));
		}

		[Fact]
		public void HttpServerCoreHandsEachRequestToTheComponentEventOfItsMethod()
		{
			using (var server = new Httpserver())
			{
				string seen = null;
				server.OnGetRequest += (s, e) => { seen = "GET " + e.URI + " " + e.ConnectionID; e.Handled = true; };
				server.OnPostRequest += (s, e) => { seen = "POST " + e.URI; };
				server.OnPatchRequest += (s, e) => { seen = "PATCH " + e.URI; e.Handled = true; };
				server.OnCustomRequest += (s, e) => { seen = e.HTTPMethod + " " + e.URI; };
				var core = new HttpServerCoreProbe(server);
				Assert.True(core.Dispatch(SBHTTPSCommon.TSBHTTPMethod.hmGet, "", "/a"));
				Assert.Equal("GET /a 7", seen);
				// not handled: left to the listener
				Assert.False(core.Dispatch(SBHTTPSCommon.TSBHTTPMethod.hmPost, "", "/p"));
				Assert.Equal("POST /p", seen);
				// PATCH comes as a custom method (any case); other methods go to the custom request event
				Assert.True(core.Dispatch(SBHTTPSCommon.TSBHTTPMethod.hmCustom, "patch", "/b"));
				Assert.Equal("PATCH /b", seen);
				Assert.False(core.Dispatch(SBHTTPSCommon.TSBHTTPMethod.hmCustom, "PROPFIND", "/c"));
				Assert.Equal("PROPFIND /c", seen);
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => server.Start());
			}
		}

		[Fact]
		public void HttpAndRestClientComponentsRefuseRequestsWithoutLicence()
		{
			using (var http = new Httpclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => http.Get("http://127.0.0.1:1/"));
			using (var rest = new Restclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => rest.PostJSON("http://127.0.0.1:1/", "{}"));
			using (var oauth = new Oauthclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => oauth.Authorize());
			using (var dcauth = new Dcauth())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => dcauth.ProcessRequest());
			using (var soap = new Soapclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => soap.SendMessage("http://127.0.0.1:1/"));
			using (var dcweb = new Dcauthwebserver())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => dcweb.Start());
		}

		[Fact]
		public void SoapCorePreparesTheRequestAndReportsTheEnginesRefusal()
		{
			var soap = new global::SecureBlackbox.SOAPClient(null, null);
			soap.SetInputBytes(System.Text.Encoding.UTF8.GetBytes("<m:Ping xmlns:m=\"urn:test\"/>"));
			soap.SetSOAPAction("urn:test#Ping");
			var error = Assert.Throws<sbx200n>(() => soap.SendMessage("http://127.0.0.1:1/"));
			Assert.IsType<SBBaseClasses.EElLicenseError>(error.InnerException);
			Assert.StartsWith("Failed to send the message", error.b());
			// SOAP 1.2 (the default): the action goes with the content type; SOAP 1.1: text/xml (action in its own header)
			Assert.Equal("application/soap+xml; charset=utf-8; action=\"urn:test#Ping\"", soap.RequestParameters.ContentType);
			soap.SetSOAPVersion(1);
			Assert.Throws<sbx200n>(() => soap.SendMessage("http://127.0.0.1:1/"));
			Assert.Equal("text/xml; charset=utf-8", soap.RequestParameters.ContentType);
		}

		[Fact]
		public void SoapCoreGivesTheMainPartOfAMessageWithAttachmentsTheSoapContentType()
		{
			using (var owner = new Soapclient())
			{
				var soap = new global::SecureBlackbox.SOAPClient(owner, null);
				string mainPartType = null;
				owner.OnSupercoreIntercept += (s, e) =>
				{
					if (e.Obj is SBHTTPSCommon.TElHTTPMultipartWriterList parts)
						mainPartType = parts[0].ContentType;
				};
				soap.SetInputBytes(System.Text.Encoding.UTF8.GetBytes("<m:Ping xmlns:m=\"urn:test\"/>"));
				soap.SetSOAPAction("urn:test#Ping");
				soap.SetAttachmentBytes(new byte[] { 1, 2, 3 });
				// the first send, and a second one after the client's content type became multipart/related
				Assert.Throws<sbx200n>(() => soap.SendMessageWithAttachments("http://127.0.0.1:1/", "main"));
				Assert.Equal("application/soap+xml; charset=utf-8; action=\"urn:test#Ping\"", mainPartType);
				soap.SetSOAPVersion(1);
				Assert.Throws<sbx200n>(() => soap.SendMessageWithAttachments("http://127.0.0.1:1/", "main"));
				Assert.Equal("text/xml; charset=utf-8", mainPartType);
			}
		}

		[Fact]
		public void ReceivedBodyGoesToTheFileOrStreamElseIsReturned()
		{
			byte[] body = System.Text.Encoding.ASCII.GetBytes("response body");
			var input = new System.IO.MemoryStream(body);
			input.Position = 5;
			Assert.Equal(body, global::SecureBlackbox.ComponentUtils.PrepareOutput(input, "", null, 4));
			var output = new System.IO.MemoryStream();
			Assert.Empty(global::SecureBlackbox.ComponentUtils.PrepareOutput(body, "", output, 4));
			Assert.Equal(body, output.ToArray());
			string file = System.IO.Path.GetTempFileName();
			try
			{
				Assert.Empty(global::SecureBlackbox.ComponentUtils.PrepareOutput(input, file, output, 4));
				Assert.Equal(body, System.IO.File.ReadAllBytes(file));
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}

		[Fact]
		public void HttpCoreVerbsReachTheHttpsEngineAndReportItsRefusalAsCoreError()
		{
			// The short names go to the readable verbs: POST (h/2) and PUT (f/2) fail inside the HTTPS engine's
			// licence check, which the core reports with its own verb text over the engine's error.
			var core = new sbx200b4(null, null);
			var post = Assert.Throws<sbx200n>(() => core.h("http://127.0.0.1:1/", "x"));
			Assert.IsType<SBBaseClasses.EElLicenseError>(post.InnerException);
			Assert.StartsWith("Failed to post data", post.b());
			var put = Assert.Throws<sbx200n>(() => core.f("http://127.0.0.1:1/", "x"));
			Assert.StartsWith("Failed to put data", put.b());
			var get = Assert.Throws<sbx200n>(() => core.f("http://127.0.0.1:1/"));
			Assert.StartsWith("GET request failed", get.b());
			// an empty URL is refused by the core before any request
			Assert.Equal("The URL is empty", Assert.Throws<sbx200n>(() => core.j("")).b());

			// the REST core's JSON verbs set the content type on the shared request parameters before sending
			var rest = new sbx200e1(null, null);
			Assert.Throws<sbx200n>(() => rest.b("http://127.0.0.1:1/", "{}"));
			Assert.Equal("application/json", rest.RequestParameters.ContentType);
			Assert.Throws<sbx200n>(() => rest.c("http://127.0.0.1:1/", "<a/>"));
			Assert.Equal("application/xml", rest.RequestParameters.ContentType);
		}
	}
}
