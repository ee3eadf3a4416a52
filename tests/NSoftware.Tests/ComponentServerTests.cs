using System;
using Xunit;

namespace NSoftware.Tests
{
	// The server components and the FTP/WebDAV clients over their glue cores. Their operations are
	// licence-gated (no key here), so the jobs are tried up to the gate; the ungated core logic the
	// jobs rest on is tested through the cores themselves.
	public class ComponentServerTests
	{
		// The REST server core with its listener's user list visible.
		private sealed class RestCoreProbe : sbx200e3
		{
			public RestCoreProbe() : base(null, null) { }
			public RestCoreProbe(object owner) : base(owner, null) { }
			public bool Request(SBHTTPSCommon.TSBHTTPMethod method, string customMethod, string url)
			{
				var request = new SBHTTPSServer.TElHTTPServerRequestParams();
				request.Method = method;
				request.CustomMethod = customMethod;
				request.URL = url;
				bool handled = false;
				a2(this, 5, request, new SBHTTPSServer.TElHTTPServerResponseParams(), ref handled);
				return handled;
			}
			public int ListenerUserCount { get { return bqz.Users.Count; } }
			public bool ListenerHas(string name) { return bqz.Users.FindUser(name) != null; }
		}

		[Fact]
		public void ServerComponentsRefuseStartWithoutLicence()
		{
			using (var s = new nsoftware.SecureBlackbox.Webdavserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
				Assert.False(s.Active);
			}
			using (var s = new nsoftware.SecureBlackbox.Restserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
				Assert.False(s.Active);
			}
			using (var s = new nsoftware.SecureBlackbox.Tspserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
			}
			using (var s = new nsoftware.SecureBlackbox.Websocketserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
			}
			using (var s = new nsoftware.SecureBlackbox.Ocspserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
			}
			using (var s = new nsoftware.SecureBlackbox.Ftpserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
				Assert.False(s.Active);
			}
			using (var s = new nsoftware.ZalreNo.Tlsserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
			}
		}

		[Fact]
		public void FtpAndWebDavClientsRefuseConnectWithoutLicence()
		{
			using (var c = new nsoftware.SecureBlackbox.Ftpclient())
			{
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Connect("127.0.0.1", 1));
				Assert.False(c.Connected);
			}
			using (var c = new nsoftware.SecureBlackbox.Webdavclient())
			{
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Connect("http://127.0.0.1:1/dav/"));
				Assert.False(c.Connected);
			}
		}

		[Fact]
		public void WebDavClientCoreKeepsItsLocksAsXmlLines()
		{
			var core = new sbx200gz(null, null);
			string shared = "<activelock><locktype><write/></locktype><lockscope><shared/></lockscope><depth>infinity</depth>"
				+ "<owner><href>alice</href></owner><timeout>Infinite</timeout><locktoken><href>opaquelocktoken:a1</href></locktoken>"
				+ "<lockroot><href>http://127.0.0.1/dav/a.txt</href></lockroot></activelock>";
			string exclusive = shared.Replace("<shared/>", "<exclusive/>").Replace("a1", "b2").Replace("a.txt", "b.txt");
			core.f(shared + "\r\n" + exclusive);
			string[] held = core.s().Split(new[] { "\r\n" }, StringSplitOptions.None);
			Assert.Equal(2, held.Length);
			Assert.Contains("<shared/>", held[0]);
			Assert.Contains("opaquelocktoken:a1", held[0]);
			Assert.Contains("<owner><href>alice</href></owner>", held[0]);
			Assert.Contains("<exclusive/>", held[1]);
			Assert.Contains("http://127.0.0.1/dav/b.txt", held[1]);
			core.f("");
			Assert.Equal("", core.s());
		}

		// The WebDAV client core's property text of its PROPFIND/PROPPATCH custom requests.
		private sealed class WebDavCoreProbe : sbx200gz
		{
			public WebDavCoreProbe() : base(null, null) { }
			public static string[] Parse(string text, out string[] removed)
			{
				var set = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
				var remove = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
				ParseProperties(text, set, remove);
				removed = new string[remove.Count];
				for (int i = 0; i < remove.Count; i++) removed[i] = remove[i].NS + "|" + remove[i].Name;
				var names = new string[set.Count];
				for (int i = 0; i < set.Count; i++) names[i] = set[i].NS + "|" + set[i].Name + "|" + set[i].Value;
				return names;
			}
			public static string Format(params SBWebDAVCommon.TElWebDAVPropertyInfo[] props)
			{
				var list = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
				foreach (var p in props) list.Add(p);
				return FormatProperties(list);
			}
		}

		[Fact]
		public void WebDavClientCorePropertyTextParsesAndFormats()
		{
			string[] removed;
			string[] set = WebDavCoreProbe.Parse("<ns>DAV:</ns><name>displayname</name><value>Report</value>\r\n"
				+ "-<ns>urn:x</ns><name>old</name>\r\n<ns>urn:x</ns><name>color</name>", out removed);
			Assert.Equal(new[] { "DAV:|displayname|Report", "urn:x|color|" }, set);
			Assert.Equal(new[] { "urn:x|old" }, removed);
			Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => WebDavCoreProbe.Parse("<name>nameless-namespace</name>", out removed));

			var prop = new SBWebDAVCommon.TElWebDAVPropertyInfo("DAV:", "getetag", "\"e1\"");
			prop.Status = "HTTP/1.1 200 OK";
			Assert.Equal("<ns>DAV:</ns><name>getetag</name><value>\"e1\"</value><status>HTTP/1.1 200 OK</status>\r\n",
				WebDavCoreProbe.Format(prop));
		}

		[Fact]
		public void WebDavListEntryCloneIsAnIndependentCopyOfEveryField()
		{
			var entry = new nsoftware.SecureBlackbox.WebDAVListEntry();
			entry.ATime = "20240101000000Z"; entry.CTime = "20230101000000Z"; entry.MTime = "20240202000000Z";
			entry.ContentType = "text/plain"; entry.Directory = false; entry.DisplayName = "a.txt"; entry.ETag = "\"e1\"";
			entry.FullURL = "http://127.0.0.1/dav/a.txt"; entry.ParentURL = "http://127.0.0.1/dav/"; entry.Size = 12;
			entry.SupportsExclusiveLock = true; entry.SupportsSharedLock = true; entry.URL = "/dav/a.txt";
			var copy = (nsoftware.SecureBlackbox.WebDAVListEntry)entry.Clone();
			entry.ParentURL = "changed"; entry.Size = 1; entry.SupportsSharedLock = false; entry.ATime = "";
			Assert.Equal("20240101000000Z", copy.ATime);
			Assert.Equal("20230101000000Z", copy.CTime);
			Assert.Equal("20240202000000Z", copy.MTime);
			Assert.Equal("text/plain", copy.ContentType);
			Assert.Equal("a.txt", copy.DisplayName);
			Assert.Equal("\"e1\"", copy.ETag);
			Assert.Equal("http://127.0.0.1/dav/a.txt", copy.FullURL);
			Assert.Equal("http://127.0.0.1/dav/", copy.ParentURL);
			Assert.Equal(12, copy.Size);
			Assert.True(copy.SupportsExclusiveLock);
			Assert.True(copy.SupportsSharedLock);
			Assert.Equal("/dav/a.txt", copy.URL);
		}

		[Fact]
		public void RestServerCoreRaisesEachRequestByItsMethod()
		{
			using (var rest = new nsoftware.SecureBlackbox.Restserver())
			{
				var seen = new System.Collections.Generic.List<string>();
				rest.OnGetRequest += (s, e) => { seen.Add("GET " + e.URI + " " + e.ConnectionID); e.Handled = true; };
				rest.OnDeleteRequest += (s, e) => { seen.Add("DELETE " + e.URI); e.Handled = true; };
				rest.OnPostRequest += (s, e) => { seen.Add("POST " + e.URI); };
				rest.OnCustomRequest += (s, e) => { seen.Add(e.HTTPMethod + " " + e.URI); e.Handled = true; };
				var core = new RestCoreProbe(rest);
				Assert.True(core.Request(SBHTTPSCommon.TSBHTTPMethod.hmGet, "", "/items/1"));
				Assert.True(core.Request(SBHTTPSCommon.TSBHTTPMethod.hmDelete, "", "/items/2"));
				Assert.False(core.Request(SBHTTPSCommon.TSBHTTPMethod.hmPost, "", "/items"));
				Assert.True(core.Request(SBHTTPSCommon.TSBHTTPMethod.hmCustom, "PURGE", "/cache"));
				Assert.False(core.Request(SBHTTPSCommon.TSBHTTPMethod.hmConnect, "", "/x"));
				Assert.Equal(new[] { "GET /items/1 5", "DELETE /items/2", "POST /items", "PURGE /cache" }, seen);
			}
		}

		[Fact]
		public void HttpServerCoreKeepsTheListenersUsersInStepWithItsAccountList()
		{
			var core = new RestCoreProbe();
			var given = new sbx200ap();
			given.Add(new SBUserStorage.sbx200hx("alice", "a-pass", 0, 0, "", null));
			given.Add(new SBUserStorage.sbx200hx("bob", "b-pass", 0, 0, "", null));
			core.a(given);
			Assert.Equal(2, core.ListenerUserCount);
			Assert.NotSame(given, core.y());

			// changes of the core's list reach the listener; the caller's list is a copy source only
			sbx200ap own = core.y();
			own.Add(new SBUserStorage.sbx200hx("carol", "c-pass", 0, 0, "", null));
			Assert.True(core.ListenerHas("carol"));
			own.RemoveAt(own.a("ALICE"));
			Assert.Equal(2, core.ListenerUserCount);
			Assert.False(core.ListenerHas("alice"));
			given.Clear();
			Assert.Equal(2, core.ListenerUserCount);

			core.a((sbx200ap)null);
			Assert.Null(core.y());
			Assert.Equal(0, core.ListenerUserCount);
		}
			[Fact]
		public void FtpServerCoreMapsOperationResultsBothWays()
		{
			// library file-system codes <-> component operation status (ostOk 1 ... ostInvalidParameter 6)
			Assert.Equal(1, sbx200ki.b(0));
			Assert.Equal(2, sbx200ki.b(SBCustomFSAdapter.__Global.SB_VFS_ERROR_FILE_NOT_FOUND));
			Assert.Equal(2, sbx200ki.b(SBCustomFSAdapter.__Global.SB_VFS_ERROR_PATH_NOT_FOUND));
			Assert.Equal(4, sbx200ki.b(SBCustomFSAdapter.__Global.SB_VFS_ERROR_WRITE_PROTECT));
			Assert.Equal(0, sbx200ki.a(1));
			Assert.Equal(SBCustomFSAdapter.__Global.SB_VFS_ERROR_ACCESS_DENIED, sbx200ki.a(3));
			for (int status = 1; status <= 6; status++)
				Assert.Equal(status, sbx200ki.b(sbx200ki.a(status)));
			// a code with no counterpart goes back as it came
			Assert.Equal(SBCustomFSAdapter.__Global.SB_VFS_UNSPECIFIED_ERROR, sbx200ki.a(sbx200ki.b(SBCustomFSAdapter.__Global.SB_VFS_UNSPECIFIED_ERROR)));
		}

		[Fact]
		public void FtpServerConnectionBuffersAreCopiesKeptPerConnection()
		{
			var buffers = new sbx200mh();
			byte[] block = { 1, 2, 3, 4, 5 };
			buffers.a(7, "", block, 1, 3);
			buffers.a(8, "", block);
			block[2] = 99;
			Assert.Equal(new byte[] { 2, 3, 4 }, buffers.a(7, ""));
			Assert.Equal(5, buffers.a(8, "").Length);
			Assert.Null(buffers.a(7, "other"));
			buffers.b(7, "");
			Assert.Null(buffers.a(7, ""));
			Assert.NotNull(buffers.a(8, ""));
		}
	
		// The FTP server core's read handler, as the library server calls it for a download.
		private sealed class FtpCoreReadProbe : sbx200int.sbx200by
		{
			public FtpCoreReadProbe(object owner) : base(owner, null) { }
			public int Read(byte[] buffer, int size)
			{
				int read, error = 0;
				a(this, ref buffer, size, out read, ref error);
				return read;
			}
		}

		[Fact]
		public void FtpServerCoreReadCopiesNoMoreThanTheRequestedSize()
		{
			var owner = (ComponentSftpServerTests.Owner)(object)System.Reflection.DispatchProxy.Create<sbx200bx, ComponentSftpServerTests.Owner>();
			var core = new FtpCoreReadProbe(owner);
			owner.On["FireReadFile"] = a => core.a((long)a[0], new byte[] { 1, 2, 3, 4, 5, 6 });
			byte[] buffer = new byte[4];
			Assert.Equal(4, core.Read(buffer, 4));
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, buffer);
		}
}
}
