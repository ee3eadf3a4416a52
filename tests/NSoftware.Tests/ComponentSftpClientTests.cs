using System;
using System.Collections.Generic;
using System.IO;
using nsoftware.SecureBlackbox;
using SBSftpCommon;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentSftpClientTests
	{
		[Fact]
		public void SftpClientComponentRefusesConnectWithoutLicence()
		{
			using (var client = new Sftpclient())
			{
				Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.ThrowsAny<Exception>(
					() => client.Connect("127.0.0.1", 22)).GetBaseException());
			}
		}

		[Fact]
		public void SftpCoreAttributeTextRoundTripAndRefusals()
		{
			var at = sbx200fx.TextToAttributes("Size=1024; UID=1000;GID=100;Permissions=644;MTime=2024-02-03T04:05:06Z;Directory=true");
			Assert.Equal(SBSftpCommon.__Global.saSize | SBSftpCommon.__Global.saUID | SBSftpCommon.__Global.saGID
				| SBSftpCommon.__Global.saPermissions | SBSftpCommon.__Global.saMTime, at.IncludedAttributes);
			Assert.Equal(1024L, at.Size);
			Assert.Equal(420u, at.Permissions & 0xFFF);
			Assert.Equal(new DateTime(2024, 2, 3, 4, 5, 6, DateTimeKind.Utc), at.MTime.ToUniversalTime());
			Assert.Equal("Size=1024;UID=1000;GID=100;Permissions=644;MTime=2024-02-03T04:05:06Z;Directory=false",
				sbx200fx.AttributesToText(at));
			Assert.Equal(1048582, Assert.Throws<sbx200n>(() => sbx200fx.TextToAttributes("Colour=red")).a());
			Assert.Equal(1048582, Assert.Throws<sbx200n>(() => sbx200fx.TextToAttributes("Permissions=9")).a());
		}

		static SBSSHKeyStorage.TElSSHKey NewServerKey(string algorithm, string curve)
		{
			var generator = new sbx200gp(null, null);
			generator.a(algorithm, curve, "", 0);
			return generator.f().NativeKey;
		}

		[Fact]
		public void SftpCoreChecksTheServerKeyAgainstTheTrustedKeysFile()
		{
			string file = Path.Combine(Path.GetTempPath(), "sftp-trusted-" + Guid.NewGuid().ToString("N"));
			try
			{
				using (var client = new Sftpclient())
				{
					var core = new sbx200fx(client, null);
					core.q(file);
					var known = new List<string>();
					var offered = new List<int>();
					int answer = 2;
					client.OnKnownKeyReceived += (s, e) => known.Add(e.Algorithm + " " + e.Bits + " " + e.FingerprintSHA256);
					client.OnUnknownKeyReceived += (s, e) => { offered.Add(e.Action); if (answer != 0) e.Action = answer; };
					SBSSHKeyStorage.TElSSHKey first = NewServerKey("ECDSA", "NISTP256"), second = NewServerKey("EDDSA", "CURVE25519");

					// no file yet: unknown, offered as rejected; answer 2 accepts and writes it to the file
					Assert.True(core.ValidateServerKey(first));
					Assert.StartsWith("ecdsa-sha2-nistp256 ", File.ReadAllText(file));
					// now known (algorithm + fingerprint read back from the file)
					Assert.True(core.ValidateServerKey(first));
					Assert.Equal(new[] { "ECDSA 256 " + first.FingerprintSHA256String }, known);
					// another key: the handler's default answer rejects it, TrustAllKeys offers acceptance; neither is saved
					answer = 0;
					Assert.False(core.ValidateServerKey(second));
					core.o().TrustAllKeys = true;
					Assert.True(core.ValidateServerKey(second));
					Assert.Equal(new[] { 3, 3, 1 }, offered);
					Assert.Single(File.ReadAllLines(file), l => l.Length > 0);
					Assert.Equal(second.FingerprintSHA256String, core.p().ServerKeyFingerprint);
				}
				// no owner to ask: an unknown key is rejected
				Assert.False(new sbx200fx(null, null).ValidateServerKey(NewServerKey("EDDSA", "CURVE25519")));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void SftpCoreConnectAppliesSshProxyAndSocketSettingsBeforeTheLicensedOpen()
		{
			using (var client = new Sftpclient())
			{
				var core = new sbx200fx(client, null);
				SBSimpleSftp.TElSimpleSFTPClient opened = null;
				client.OnSupercoreIntercept += (s, e) => opened = (SBSimpleSftp.TElSimpleSFTPClient)e.Obj;
				core.o().SoftwareName = "TestClient";
				core.o().ForceCompression = true;
				core.o().MaxSSHPacketSize = 65536;
				core.m().ProxyType = 2;
				core.m().UseProxy = true;
				core.m().Address = "proxy.test";
				core.m().Port = 1080;
				core.m().Username = "user";
				core.n().LocalAddress = "127.0.0.1";
				core.n().Timeout = 7;
				core.f(3);

				Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.Throws<sbx200n>(() => core.a("127.0.0.1", 0)).GetBaseException());
				Assert.Equal(22, opened.Port);
				Assert.Equal("TestClient", opened.SoftwareName);
				Assert.True(opened.ForceCompression);
				Assert.Equal(65536, opened.MaxSSHPacketSize);
				Assert.Equal(3, opened.AuthAttempts);
				Assert.Equal(0, opened.AuthenticationTypes & 2);
				Assert.True(opened.UseSocks);
				Assert.Equal(("proxy.test", 1080, 1, 1), (opened.SocksServer, opened.SocksPort, opened.SocksVersion, opened.SocksAuthentication));
				Assert.Equal(("127.0.0.1", 7), (opened.LocalAddress, opened.SocketTimeout));

				// a web tunnel takes the place of SOCKS; an HTTP proxy is refused before the client is opened
				core.m().ProxyType = 3;
				Assert.Throws<sbx200n>(() => core.a("127.0.0.1", 22));
				Assert.True(opened.UseWebTunneling);
				Assert.False(opened.UseSocks);
				Assert.Equal(("", "proxy.test", 1080), (opened.SocksServer, opened.WebTunnelAddress, opened.WebTunnelPort));
				core.m().ProxyType = 4;
				opened = null;
				Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.a("127.0.0.1", 22)).a());
				Assert.Null(opened);
			}
		}
	}
}
