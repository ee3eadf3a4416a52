using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// HTTP message rules of the network chunk, through the library's HTTP common classes.
	public class NetHttpTests
	{
		private static byte[] Decode(SBHTTPSCommon.TElHTTPCompressedProcessor p, byte[] body, int pieceSize, out bool end)
		{
			MemoryStream outp = new MemoryStream();
			end = false;
			for (int i = 0; i < body.Length; i += pieceSize)
			{
				int n = Math.Min(pieceSize, body.Length - i);
				int used = 0;
				byte[] got = p.DecodeData(body, i, n, ref used, ref end);
				Assert.Equal(n, used);
				if (got != null)
					outp.Write(got, 0, got.Length);
			}
			return outp.ToArray();
		}

		[Theory]
		[InlineData(1)]      // the gzip header arrives byte by byte
		[InlineData(7)]
		[InlineData(100000)]
		public void GzipBodyWithOptionalHeaderFieldsIsInflatedInPieces(int pieceSize)
		{
			byte[] text = Encoding.ASCII.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("Hello, compressed HTTP body. ", 200)));
			MemoryStream deflated = new MemoryStream();
			using (DeflateStream d = new DeflateStream(deflated, CompressionLevel.Optimal, true))
				d.Write(text, 0, text.Length);
			// RFC 1952 member: magic, CM 8, FLG = FEXTRA|FNAME|FCOMMENT|FHCRC, mtime, xfl, os,
			// XLEN 3 + 3 bytes, "name\0", "comment\0", CRC16, deflate data, CRC32, ISIZE.
			MemoryStream gz = new MemoryStream();
			gz.Write(new byte[] { 31, 139, 8, 4 | 8 | 16 | 2, 0, 0, 0, 0, 0, 255, 3, 0, 1, 2, 3 });
			gz.Write(Encoding.ASCII.GetBytes("body.txt\0a comment\0"));
			gz.Write(new byte[] { 0xAB, 0xCD });
			gz.Write(deflated.ToArray());
			gz.Write(new byte[8]);

			SBHTTPSCommon.TElHTTPCompressedProcessor p = new SBHTTPSCommon.TElHTTPCompressedProcessor();
			p.Initialize(false);
			p.Gzipped = true;
			bool end;
			Assert.Equal(text, Decode(p, gz.ToArray(), pieceSize, out end));
			Assert.True(end);
		}

		[Fact]
		public void DeflateBodyIsTakenZlibWrappedOrRaw()
		{
			byte[] text = Encoding.ASCII.GetBytes("deflate content-coding, RFC 9110 8.4.1.2");
			MemoryStream z = new MemoryStream();
			using (ZLibStream s = new ZLibStream(z, CompressionLevel.Optimal, true))
				s.Write(text, 0, text.Length);
			MemoryStream raw = new MemoryStream();
			using (DeflateStream s = new DeflateStream(raw, CompressionLevel.Optimal, true))
				s.Write(text, 0, text.Length);
			foreach (byte[] body in new[] { z.ToArray(), raw.ToArray() })
			{
				SBHTTPSCommon.TElHTTPCompressedProcessor p = new SBHTTPSCommon.TElHTTPCompressedProcessor();
				p.Initialize(false);
				p.Deflated = true;
				bool end;
				Assert.Equal(text, Decode(p, body, body.Length, out end));
			}
		}

		[Fact]
		public void BadGzipMagicIsRefused()
		{
			SBHTTPSCommon.TElHTTPCompressedProcessor p = new SBHTTPSCommon.TElHTTPCompressedProcessor();
			p.Initialize(false);
			p.Gzipped = true;
			bool end;
			Assert.Throws<SBHTTPSCommon.EElHTTPSError>(() => Decode(p, new byte[] { 0x50, 0x4B, 3, 4, 0, 0, 0, 0, 0, 0, 0 }, 11, out end));
		}

		[Fact]
		public void MultipartFormDataIsSplitIntoNamedParts()
		{
			string body =
				"preamble\r\n" +
				"--XyZ\r\n" +
				"Content-Disposition: form-data; name=\"field1\"\r\n\r\n" +
				"value one\r\n" +
				"--XyZ\r\n" +
				"Content-Disposition: form-data; name=\"file\"; filename=\"a.txt\"\r\n" +
				"Content-Type: text/plain\r\n\r\n" +
				"line 1\r\nline 2\r\n" +
				"--XyZ--\r\n";
			byte[] b = Encoding.ASCII.GetBytes(body);
			SBHTTPSCommon.TElHTTPMultipartReaderList list = new SBHTTPSCommon.TElHTTPMultipartReaderList();
			list.Parse("multipart/form-data; boundary=XyZ", b, 0, b.Length);
			Assert.Equal(2, list.Count);
			Assert.Equal("value one", Encoding.ASCII.GetString(list["field1"].Content));
			Assert.Equal("a.txt", list["file"].FileName);
			Assert.Equal("line 1\r\nline 2", Encoding.ASCII.GetString(list["file"].Content));
		}

		[Theory]
		[InlineData("Sun, 06 Nov 1994 08:49:37 GMT")]   // IMF-fixdate
		[InlineData("Sunday, 06-Nov-94 08:49:37 GMT")]  // RFC 850
		[InlineData("Sun Nov  6 08:49:37 1994")]        // asctime
		public void HttpDateFormsReadTheSameInstant(string s)
		{
			Assert.Equal(new DateTime(1994, 11, 6, 8, 49, 37), SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(s));
		}

		[Fact]
		public void HttpDateIsWrittenInImfFixdate()
		{
			Assert.Equal("Sun, 06 Nov 1994 08:49:37 GMT", SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(new DateTime(1994, 11, 6, 8, 49, 37)));
		}

		[Fact]
		public void MalformedHttpTimeIsRefused()
		{
			Assert.Throws<SBHTTPSCommon.EElHTTPSError>(() => SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime("Sun, 06 Nov 1994 08:49 GMT"));
		}

		[Fact]
		public void HttpDateWithAnOffsetKeepsTheWeekdayOfTheStatedDate()
		{
			// 01:00 +0200 on Monday is 23:00 UTC on Sunday; the weekday named is the stated one
			Assert.Equal(new DateTime(1994, 11, 6, 23, 0, 0), SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime("Mon, 07 Nov 1994 01:00:00 +0200"));
		}

		[Fact]
		public void DeflateEncoderFinishesTheStreamOnTheFlush()
		{
			byte[] text = Encoding.ASCII.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("deflate-encoded response body ", 50)));
			SBHTTPSCommon.TElHTTPCompressedProcessor p = new SBHTTPSCommon.TElHTTPCompressedProcessor();
			p.Initialize(true);
			p.Deflated = true;
			MemoryStream body = new MemoryStream();
			body.Write(p.EncodeData(text, 0, text.Length));
			byte[] tail = p.EncodeData(text, 0, 0);
			Assert.NotEmpty(tail);
			body.Write(tail);
			SBHTTPSCommon.TElHTTPCompressedProcessor d = new SBHTTPSCommon.TElHTTPCompressedProcessor();
			d.Initialize(false);
			d.Deflated = true;
			bool end;
			Assert.Equal(text, Decode(d, body.ToArray(), body.ToArray().Length, out end));
		}

		[Fact]
		public void NestedMultipartIsSplitAtTheInnerBoundaryWhenReadFromAStream()
		{
			string body =
				"--Outer\r\n" +
				"Content-Disposition: form-data; name=\"field1\"\r\n\r\n" +
				"value one\r\n" +
				"--Outer\r\n" +
				"Content-Type: multipart/mixed; boundary=Inner\r\n\r\n" +
				"--Inner\r\n" +
				"Content-Disposition: attachment; filename=\"a.txt\"\r\n\r\n" +
				"first file\r\n" +
				"--Inner\r\n" +
				"Content-Disposition: attachment; filename=\"b.txt\"\r\n\r\n" +
				"second file\r\n" +
				"--Inner--\r\n" +
				"--Outer--\r\n";
			SBHTTPSCommon.TElHTTPMultipartReaderList list = new SBHTTPSCommon.TElHTTPMultipartReaderList();
			list.ParseStream("multipart/form-data; boundary=Outer", new MemoryStream(Encoding.ASCII.GetBytes(body)));
			Assert.Equal(2, list.Count);
			Assert.Equal("value one", Encoding.ASCII.GetString(list["field1"].Content));
			SBHTTPSCommon.TElHTTPMultipartReaderList inner = list.get_ValuesByIndex(1) as SBHTTPSCommon.TElHTTPMultipartReaderList;
			Assert.NotNull(inner);
			Assert.Equal(2, inner.Count);
			Assert.Equal("first file", Encoding.ASCII.GetString(inner.get_ValuesByFileName("a.txt").Content));
			Assert.Equal("second file", Encoding.ASCII.GetString(inner.get_ValuesByFileName("b.txt").Content));
		}

		[Fact]
		public void WebDavAclSendsNoHeadersLeftByAnEarlierRequest()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/dav/";
				var client = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Copy(url + "a.txt", url + "b.txt", SBWebDAVCommon.TSBWebDAVDepth.wddZero, false, true, "(<urn:uuid:t1>)"));
				Assert.Equal(4, client.RequestParameters.CustomHeaders.Count); // Destination, Depth, Overwrite, If
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Acl(url + "a.txt", new SBWebDAVCommon.TElWebDAVACL()));
				Assert.Equal(0, client.RequestParameters.CustomHeaders.Count);
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void CopiedRequestParametersKeepTheirOwnRanges()
		{
			SBHTTPSCommon.TElHTTPCustomRequestParams a = new SBHTTPSCommon.TElHTTPCustomRequestParams();
			a.AcceptRanges.RangeCount = 1;
			a.AcceptRanges.set_RangeStart(0, 100);
			a.AcceptRanges[0] = 199;
			SBHTTPSCommon.TElHTTPCustomRequestParams b = (SBHTTPSCommon.TElHTTPCustomRequestParams)a.Clone();
			Assert.Equal(1, b.AcceptRanges.RangeCount);
			Assert.Equal(100, b.AcceptRanges.get_RangeStart(0));
			Assert.Equal(199, b.AcceptRanges[0]);
			b.AcceptRanges.RangeCount = 0;
			Assert.Equal(1, a.AcceptRanges.RangeCount);
		}

		[Fact]
		public void OAuthCodeFlowTakesTheRedirectAndTheJsonTokenReply()
		{
			SBOAuth2.TElOAuth2Client client = new SBOAuth2.TElOAuth2Client();
			client.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
			client.AuthURL = "https://login.example.org/authorize";
			client.TokenURL = "https://login.example.org/token";
			client.RedirectURL = "http://localhost/cb";
			client.ClientID = "app";
			client.State = "xyz";
			int method;
			string url;
			byte[] body;
			client.Start(out method, out url, new SBStringList.TElStringList(), out body);
			Assert.Equal(1, method);

			// The redirect carries session_state before state and code (RFC 6749 4.1.2 allows extra parameters).
			SBStringList.TElStringList redirect = new SBStringList.TElStringList();
			redirect.Add("HTTP/1.1 302 Found");
			redirect.Add("Location: http://localhost/cb?session_state=s1&state=xyz&code=abc");
			System.Threading.Tasks.Task<bool> step = System.Threading.Tasks.Task.Run(() =>
				client.Process(redirect, null, out method, out url, new SBStringList.TElStringList(), out body));
			Assert.True(step.Wait(TimeSpan.FromSeconds(10)));
			Assert.False(step.Result);
			Assert.Equal(2, method);
			Assert.Contains("code=abc", Encoding.ASCII.GetString(body));

			// The token reply (RFC 6749 5.1) is JSON and carries no state.
			SBStringList.TElStringList reply = new SBStringList.TElStringList();
			reply.Add("HTTP/1.1 200 OK");
			reply.Add("Content-Type: application/json;charset=UTF-8");
			byte[] json = Encoding.ASCII.GetBytes("{\"access_token\":\"tok\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
			Assert.True(client.Process(reply, json, out method, out url, new SBStringList.TElStringList(), out body));
			Assert.Equal("tok", client.AccessToken);
		}
	}
}

namespace NSoftware.Tests
{
	public class NetCookieTests
	{
		[Fact]
		public void CookiesGoBackOnlyToMatchingPathsAndSecureOnlyOverHttps()
		{
			SBCookieMgr.TElCookieManager jar = new SBCookieMgr.TElCookieManager();
			SBStringList.TElStringList set = new SBStringList.TElStringList();
			set.Add("sid=abc123; Path=/app");
			set.Add("theme=dark; Path=/; Secure");
			jar.SetCookiesForURL("http://shop.example.org/app/login", set, DateTime.UtcNow, SBCookieMgr.__Global.cfUndefined);
			int fmt;
			string plain = jar.GetCookiesForURL("http://shop.example.org/app/cart", false, out fmt);
			Assert.StartsWith("sid=abc123", plain);
			Assert.DoesNotContain("theme", plain);
			string both = jar.GetCookiesForURL("https://shop.example.org/app/cart", false, out fmt);
			Assert.Contains("sid=abc123", both);
			Assert.Contains("theme=dark", both);
			Assert.Equal("", jar.GetCookiesForURL("http://shop.example.org/other", false, out fmt));
			Assert.Equal("", jar.GetCookiesForURL("http://example.com/app/cart", false, out fmt));
		}

		[Fact]
		public void CookieWithoutDomainStaysOnItsHostAndDomainCookiesStayInTheirDomain()
		{
			SBCookieMgr.TElCookieManager jar = new SBCookieMgr.TElCookieManager();
			SBStringList.TElStringList set = new SBStringList.TElStringList();
			set.Add("sid=abc123");
			set.Add("lang=en; Domain=example.org");
			jar.SetCookiesForURL("http://shop.example.org/", set, DateTime.UtcNow, SBCookieMgr.__Global.cfUndefined);
			int fmt;
			string sub = jar.GetCookiesForURL("http://eu.shop.example.org/", false, out fmt);
			Assert.Contains("lang=en", sub);
			Assert.DoesNotContain("sid=", sub);
			Assert.Contains("lang=en", jar.GetCookiesForURL("http://example.org/", false, out fmt));
			Assert.Equal("", jar.GetCookiesForURL("http://www.test.io/", false, out fmt));
		}
	}
}
