using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// Mail, LDAP and HTTP-server pieces: opening a connection is behind the licence check, so
	// the reply/head parsing is driven directly through the library's classes.
	public class NetMailTests
	{
		private sealed class Pop3Probe : SBPOP3Client.TElPOP3Client
		{
			public bool Reply(string Line, out string Reason) { return ParseReply(Line, out Reason); }
		}

		// Feeds received bytes to the HTTP server as its TLS layer would (OnData of the transport).
		private sealed class HttpProbe : SBHTTPSServer.TElHTTPSServer
		{
			public void Receive(string Text) { IntDoData(this, Encoding.ASCII.GetBytes(Text)); }
			public void Receive(byte[] Data) { IntDoData(this, Data); }
		}

		// A connection of the simple HTTPS server fed as its socket would feed it.
		private sealed class ConnectionProbe : SBHTTPSServer.TElSimpleHTTPSServerThread
		{
			protected override SBBaseClasses.TElTransportControlBase CreateTransport() { FHTTPS = new HttpProbe(); return FHTTPS; }
			public void Start(SBHTTPSServer.TElSimpleHTTPSServer Server) { Owner = Server; Setup(); }
			public void Receive(string Text) { ((HttpProbe)FHTTPS).Receive(Text); }
		}

		// The DKIM signer's key as Sign would use it.
		private sealed class DkimSignerProbe : SBDomainKeys.TElDomainKeysSigner
		{
			public byte[] SigningExponent { get { return FKeyExponent; } }
		}

		[Fact]
		public void DkimSignerHashesTheCanonicalFormsAndKeepsThePrivateExponent()
		{
			// Sign itself is behind the licence check; the digests it signs are read before it.
			DkimSignerProbe Signer = new DkimSignerProbe();
			Signer.DigestAlgorithm = SBDomainKeys.__Global.SB_DOMAINKEYS_DIGEST_SHA256;
			Signer.HeaderCanonicalization = SBDomainKeys.__Global.SB_DOMAINKEYS_CANONICALIZATION_RELAXED;
			SBStringList.TElStringList Fields = new SBStringList.TElStringList();
			Fields.Add("From");
			Fields.Add("Subject");
			Signer.HeaderFields = Fields;
			Assert.Equal(0, Signer.ProcessMessage("From: a@example.test\r\nSubject:Hello\r\n  world\r\n\r\nline one\r\nline two\r\n"));
			byte[] Hash;
			Assert.Equal(0, Signer.GetHash(SBDomainKeys.__Global.SB_DOMAINKEYS_DIGEST_SHA256, true, out Hash));
			Assert.Equal(System.Security.Cryptography.SHA256.HashData(Encoding.ASCII.GetBytes("line one\r\nline two\r\n")), Hash);
			// Relaxed: the value from the first character after the colon, the folded last line joined.
			Assert.Equal(0, Signer.GetHash(SBDomainKeys.__Global.SB_DOMAINKEYS_DIGEST_SHA256, false, out Hash));
			Assert.Equal(System.Security.Cryptography.SHA256.HashData(Encoding.ASCII.GetBytes("from:a@example.test\r\nsubject:Hello world\r\n")), Hash);

			using (System.Security.Cryptography.RSA Rsa = System.Security.Cryptography.RSA.Create(1024))
			{
				Assert.True(Signer.SetPrivateKey(Rsa.ExportRSAPrivateKey()));
				Assert.Equal(new System.Numerics.BigInteger(Rsa.ExportParameters(true).D, true, true), new System.Numerics.BigInteger(Signer.SigningExponent, true, true));
			}
		}

		[Fact]
		public void Pop3OpenIsRefusedWithoutALicenceAndRepliesAreParsed()
		{
			Pop3Probe Client = new Pop3Probe();
			Client.Address = "127.0.0.1";
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Client.Open());

			string Reason;
			Assert.True(Client.Reply("+OK 2 320", out Reason));
			Assert.Equal("2 320", Reason);
			Assert.False(Client.Reply("-ERR no such message", out Reason));
			Assert.Equal("no such message", Reason);
			Assert.Throws<SBPOP3Client.EElPOP3Error>(() => Client.Reply("* OK IMAP", out Reason));
		}

		// The SMTP client's send cache, sized so that nothing is flushed to the (closed) connection.
		private sealed class SmtpProbe : SBSMTPClient.TElSMTPClient
		{
			public SmtpProbe() { FSendBuffer = new byte[256]; FSendBufferOffset = 0; FSendBufferLastBytes = 0x0D0A; }
			public void Body(string Text) { byte[] B = Encoding.ASCII.GetBytes(Text); SendCached(B, 0, B.Length, true); }
			public string Cached { get { return Encoding.ASCII.GetString(FSendBuffer, 0, FSendBufferOffset); } }
			public int LastBytes { get { return FSendBufferLastBytes; } }
		}

		[Fact]
		public void SmtpBodyDotsAreStuffedAcrossWritesAndOpenIsLicensed()
		{
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBSMTPClient.TElSMTPClient().Open());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBIMAPClient.TElIMAPClient().Open());

			SmtpProbe Smtp = new SmtpProbe();
			// a dot opening the body, one after CR LF inside a write, one after a CR LF split over
			// two writes (CR | LF.), and a dot inside a line, which stays single
			Smtp.Body(".a\r\n.b\r\nc.d\r");
			Assert.Equal(13, Smtp.LastBytes);
			Smtp.Body("\n.e\r\n");
			Assert.Equal("..a\r\n..b\r\nc.d\r\n..e\r\n", Smtp.Cached);
			Assert.Equal(0x0D0A, Smtp.LastBytes);
			Smtp.Body("f");
			Assert.Equal(0, Smtp.LastBytes);
		}

		[Fact]
		public void ImapTokenWithAnUnclosedQuoteRunsToTheNextSpace()
		{
			SBIMAPUtils.TElIMAPParser Parser = new SBIMAPUtils.TElIMAPParser("\"abc def");
			Assert.Equal("\"abc", Parser.NextToken());
			Assert.Equal("def", Parser.NextToken());
		}

		[Fact]
		public void LdapMessageLengthTakesShortAndLongForms()
		{
			byte[] Short = new byte[] { 0x30, 0x0C, 0, 0, 0, 0 };
			Assert.Equal(14, SBLDAPSCore.__Global.GetMessageLen(ref Short, 2));
			byte[] Long = new byte[] { 0x30, 0x82, 0x01, 0x00, 0, 0 };
			Assert.Equal(4 + 256, SBLDAPSCore.__Global.GetMessageLen(ref Long, 4));
			byte[] Indefinite = new byte[] { 0x30, 0x80, 0, 0, 0, 0 };
			Assert.Throws<SBLDAPSCore.EElLDAPSClientError>(() => SBLDAPSCore.__Global.GetMessageLen(ref Indefinite, 2));
		}

		[Fact]
		public void HttpServerReadsRequestHeadsAndBodiesInPieces()
		{
			HttpProbe Server = new HttpProbe();
			List<string> Heads = new List<string>();
			StringBuilder Body = new StringBuilder();
			int Bodies = 0;
			Server.OnRequestHeadersReceived += (object s, SBHTTPSServer.TElHTTPServerRequestParams R, ref bool Accept) =>
				Heads.Add(R.Method + " " + R.URL + " " + R.HTTPVersion + " host=" + R.Host + " len=" + R.ContentLength +
					" chunked=" + R.Chunked + " keep=" + R.KeepAlive + " gzip=" + R.AcceptGZip + " cookies=" + R.Cookies.Count);
			Server.OnData += (s, b) => Body.Append(Encoding.ASCII.GetString(b));
			Server.OnRequestBodyReceived += (s, R) => Bodies++;

			// the head arrives split inside a line, the body over two reads
			Server.Receive("POST /upload?x=1 HTTP/1.1\r\nHost: a.example\r\nContent-Le");
			Assert.Empty(Heads);
			Server.Receive("ngth: 5\r\nAccept-Encoding: gzip, deflate\r\nCookie: a=b; c=d\r\n\r\nhel");
			Assert.Equal(new[] { "hmPost /upload?x=1 hvHTTP11 host=a.example len=5 chunked=False keep=True gzip=True cookies=2" }, Heads);
			Assert.Equal(0, Bodies);
			// the rest of the body and a pipelined HTTP/1.0 GET (no body) in one read
			Server.Receive("loGET / HTTP/1.0\r\nHost: b\r\n\r\n");
			Assert.Equal(2, Bodies);
			Assert.Equal("hmGet / hvHTTP10 host=b len=-1 chunked=False keep=False gzip=False cookies=0", Heads[1]);
			// a chunked body is de-chunked
			Server.Receive("PUT /f HTTP/1.1\r\nHost: c\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n5\r\nworld\r\n0\r\n\r\n");
			Assert.Equal("hmPut /f hvHTTP11 host=c len=-1 chunked=True keep=False gzip=False cookies=0", Heads[2]);
			Assert.Equal(3, Bodies);
			Assert.Equal("helloworld", Body.ToString());
		}

		[Fact]
		public void HttpServerKeepsSessionsByCookieAndInflatesGzipBodies()
		{
			HttpProbe Server = new HttpProbe();
			Server.SessionManager = new SBHTTPSServer.TElHTTPMemorySessionManager();
			List<string> Created = new List<string>();
			List<string> Updated = new List<string>();
			StringBuilder Body = new StringBuilder();
			Server.OnSessionCreate += (s, R, Session, Cookie) => Created.Add(Session.SessionID);
			Server.OnSessionUpdate += (s, R, Session) => Updated.Add(Session.SessionID);
			Server.OnData += (s, b) => Body.Append(Encoding.ASCII.GetString(b));
			Server.Receive("GET / HTTP/1.1\r\nHost: a\r\n\r\n");
			Assert.Single(Created);
			Server.Receive("GET /next HTTP/1.1\r\nHost: a\r\nCookie: x=1; SECUREBLACKBOXSESSION=" + Created[0] + "\r\n\r\n");
			Assert.Single(Created);
			Assert.Equal(new[] { Created[0] }, Updated);

			System.IO.MemoryStream Packed = new System.IO.MemoryStream();
			using (System.IO.Compression.GZipStream Gz = new System.IO.Compression.GZipStream(Packed, System.IO.Compression.CompressionMode.Compress, true))
				Gz.Write(Encoding.ASCII.GetBytes("compressed request body"), 0, 23);
			byte[] Data = Packed.ToArray();
			Server.Receive("POST /up HTTP/1.1\r\nHost: a\r\nContent-Encoding: gzip\r\nContent-Length: " + Data.Length + "\r\n\r\n");
			Server.Receive(Data);
			Assert.Equal("compressed request body", Body.ToString());
		}

		[Fact]
		public void MemorySessionManagerMakesASecondThreadWaitForTheLock()
		{
			SBHTTPSServer.TElHTTPMemorySessionManager Manager = new SBHTTPSServer.TElHTTPMemorySessionManager();
			Manager.Lock();
			System.Threading.Tasks.Task Other = System.Threading.Tasks.Task.Run(() => Manager.Add(new SBHTTPSServer.TElHTTPSession()));
			Assert.False(Other.Wait(300));
			Manager.Unlock();
			Assert.True(Other.Wait(10000));
			Assert.Equal(1, Manager.Count);
		}

		[Fact]
		public void HttpsUserDataFitsABufferOfExactlyTheReportedSize()
		{
			SBHTTPSServer.TElHTTPSUser User = new SBHTTPSServer.TElHTTPSUser("alice");
			User.Password = "secret";
			byte[] Buffer = null;
			int Size = 0;
			User.GetData(ref Buffer, ref Size);
			Buffer = new byte[Size];
			User.GetData(ref Buffer, ref Size);
			SBHTTPSServer.TElHTTPSUser Copy = new SBHTTPSServer.TElHTTPSUser("");
			Copy.SetData(Buffer, Size);
			Assert.Equal("alice", Copy.Name);
			Assert.Equal(User.Password, Copy.Password);
			Assert.Equal(User.PasswordHA1, Copy.PasswordHA1);
		}

		[Fact]
		public void HttpServerWebFormLoginAuthenticatesTheSession()
		{
			HttpProbe Server = new HttpProbe();
			Server.SessionManager = new SBHTTPSServer.TElHTTPMemorySessionManager();
			Server.AuthWebForm = true;
			Server.UseCSRFAttacksProtection = false;
			string Cookie = null;
			List<string> Passed = new List<string>();
			Server.OnSessionCreate += (s, R, Session, C) => Cookie = Session.SessionID;
			Server.OnVerifyUserAuthInfo += (object s, SBHTTPSServer.TElHTTPServerRequestParams R, SBHTTPSCommon.TSBHTTPAuthMechanism M, string User, string Pass, ref bool Accept) =>
				Accept = User == "alice" && Pass == "pw";
			Server.OnAfterAuthorization += (object s, SBHTTPSServer.TElHTTPServerRequestParams R, ref bool Accept) => Passed.Add(R.URL);
			// the login form is posted to the login URL without being authorized first
			string Form = "login=alice&password=pw";
			Server.Receive("POST /sbb/login HTTP/1.1\r\nHost: a\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + Form.Length + "\r\n\r\n" + Form);
			Assert.NotNull(Cookie);
			Server.Receive("GET /private HTTP/1.1\r\nHost: a\r\nCookie: SECUREBLACKBOXSESSION=" + Cookie + "\r\n\r\n");
			Assert.Equal(new[] { "/sbb/login", "/private" }, Passed);
			// a new visitor gets the login page (through the licence-gated response path)
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Server.Receive("GET /private HTTP/1.1\r\nHost: a\r\n\r\n"));
			Assert.Equal(2, Passed.Count);
		}

		[Fact]
		public void HttpServerHandsValidWebSocketUpgradesToAWebSocketServer()
		{
			HttpProbe Server = new HttpProbe();
			int Handed = 0, Bodies = 0;
			Server.OnBeforeWebSocketServerUsed += (s, Ws) => { if (Ws != null) Handed++; };
			Server.OnRequestBodyReceived += (s, R) => Bodies++;
			string Head = "GET /chat HTTP/1.1\r\nHost: a\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\n";
			// an unsupported protocol version stays a plain GET
			Server.Receive(Head + "Sec-WebSocket-Version: 8\r\n\r\n");
			Assert.Equal(0, Handed);
			Assert.Equal(1, Bodies);
			// version 13: a WebSocket server takes the connection; the 101 answer is behind the licence
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Server.Receive(Head + "Sec-WebSocket-Version: 13\r\n\r\n"));
			Assert.Equal(1, Handed);
			Assert.Equal(1, Bodies);
		}

		[Fact]
		public void HttpServerAnswersAMalformedHeadThroughTheLicensedResponsePath()
		{
			HttpProbe Server = new HttpProbe();
			bool Seen = false;
			Server.OnRequestHeadersReceived += (object s, SBHTTPSServer.TElHTTPServerRequestParams R, ref bool Accept) => Seen = true;
			// 400 goes out through SendResponseHeaders, which is behind the licence check
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Server.Receive("GET /only-two-parts\r\nHost: a\r\n\r\n"));
			Assert.False(Seen);

			// with Basic authentication on, a request without credentials is answered 401 (through the
			// same path) and never reaches the after-authorization stage
			HttpProbe Guarded = new HttpProbe();
			Guarded.AuthBasic = true;
			bool Required = false, Authorized = false;
			Guarded.OnRequestHeadersReceived += (object s, SBHTTPSServer.TElHTTPServerRequestParams R, ref bool Accept) => Required = R.RequireAuth;
			Guarded.OnAfterAuthorization += (object s, SBHTTPSServer.TElHTTPServerRequestParams R, ref bool Accept) => Authorized = true;
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Guarded.Receive("GET /private HTTP/1.1\r\nHost: a\r\n\r\n"));
			Assert.True(Required);
			Assert.False(Authorized);
		}

		[Fact]
		public void SimpleHttpsServerHandsAuthorizedRequestBodiesToOnRequest()
		{
			SBHTTPSServer.TElSimpleHTTPSServer Server = new SBHTTPSServer.TElSimpleHTTPSServer();
			Server.AuthBasic = true;
			SBHTTPSServer.TElHTTPSUser User = new SBHTTPSServer.TElHTTPSUser("alice");
			User.SetPassword("secret");
			Server.Users.AddUser(User);
			List<string> Seen = new List<string>();
			ConnectionProbe Conn = new ConnectionProbe();
			Server.OnRequest += (object s, long Id, SBHTTPSServer.TElHTTPServerRequestParams R, SBHTTPSServer.TElHTTPServerResponseParams Resp, ref bool Handled) =>
			{
				Seen.Add(R.URL + " " + Conn.GetRequestString() + " " + Conn.Username + " " + Conn.GetRequestHeader("X-Tag"));
				Conn.SetResponseString("ok", "");
				Handled = true;
			};
			Conn.Start(Server);
			string Auth = Convert.ToBase64String(Encoding.ASCII.GetBytes("alice:secret"));
			// the answer goes out through the licence-gated response path
			Assert.Throws<SBBaseClasses.EElLicenseError>(() =>
				Conn.Receive("POST /form HTTP/1.1\r\nHost: a\r\nX-Tag: t1\r\nAuthorization: Basic " + Auth + "\r\nContent-Length: 5\r\n\r\nhel" + "lo"));
			Assert.Equal(new[] { "/form hello alice t1" }, Seen);

			ConnectionProbe Other = new ConnectionProbe();
			Other.Start(Server);
			string Wrong = Convert.ToBase64String(Encoding.ASCII.GetBytes("alice:guess"));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() =>
				Other.Receive("GET / HTTP/1.1\r\nHost: a\r\nAuthorization: Basic " + Wrong + "\r\n\r\n"));
			Assert.Single(Seen);
		}
	
		// The POP3 client's receive buffer, filled as ReceiveMessage leaves it before copying a line.
		private sealed class Pop3BufferProbe : SBPOP3Client.TElPOP3Client
		{
			public byte[] CopyLine(string Line, int Consumed)
			{
				byte[] B = Encoding.ASCII.GetBytes(Line);
				Array.Copy(B, FBuffer, B.Length);
				FBufferFirst = Consumed;
				FBufferLast = B.Length;
				byte[] Target = new byte[B.Length - Consumed];
				CopyBinary(Target, 0, Target.Length);
				return Target;
			}
		}

		[Fact]
		public void Pop3DotStuffedLineKeepsItsSecondDotWhenCopiedIntoAnArray()
		{
			// "..x" on the wire is ".x"; ReceiveMessage has already consumed the stuffing dot
			Assert.Equal(".x\r\n", Encoding.ASCII.GetString(new Pop3BufferProbe().CopyLine("..x\r\n", 1)));
		}

		[Fact]
		public void Pop3SaslMechanismSelectionSurvivesClose()
		{
			SBPOP3Client.TElPOP3Client Client = new SBPOP3Client.TElPOP3Client();
			Client["PLAIN"] = true;
			Client.set_SASLMechanismPriorities("PLAIN", 5);
			Client.Close(true);
			Assert.True(Client["PLAIN"]);
			Assert.Equal(5, Client.get_SASLMechanismPriorities("PLAIN"));
		}
}
}
