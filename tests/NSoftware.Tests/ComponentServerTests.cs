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
			using (var s = new nsoftware.ZalreNo.Tlsserver())
			{
				s.Host = "127.0.0.1"; s.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
			}
		}

		[Fact]
		public void FtpclientRefusesConnectWithoutLicence()
		{
			using (var c = new nsoftware.SecureBlackbox.Ftpclient())
			{
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Connect("127.0.0.1", 1));
				Assert.False(c.Connected);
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
	}
}
