using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// SSH/SFTP components: the SSH key manager core and the glue SSH key over the native TElSSHKey; no licence key is set.
	public class ComponentSshTests
	{
		[Fact]
		public void KeyManagerComponentRefusesWithoutLicence()
		{
			using (var manager = new Sshkeymanager())
			{
				Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.ThrowsAny<Exception>(
					() => manager.ImportBytes(Encoding.ASCII.GetBytes("x"), "")).GetBaseException());
			}
		}

		[Fact]
		public void KeyManagerCoreGeneratesExportsAndReimportsAnEcdsaKey()
		{
			var core = new sbx200gp(null, null);
			core.a("ECDSA", "NISTP256", "", 0);
			SBSSHTypes.SSHKey key = core.f();
			Assert.Equal("ECDSA", key.Algorithm);
			Assert.Equal("NISTP256", key.Curve);
			Assert.True(key.IsPrivate);

			string pub = Encoding.ASCII.GetString(core.a(1, ""));
			Assert.StartsWith("ecdsa-sha2-nistp256 ", pub);
			byte[] priv = core.a(0, "secret");
			// each key has its own full-size random scalar and the point of that scalar, not the curve's base point
			Assert.True(Array.FindAll(key.ECCD, b => b != 0).Length > 16);
			var other = new sbx200gp(null, null);
			other.a("ECDSA", "NISTP256", "", 0);
			Assert.NotEqual(pub, Encoding.ASCII.GetString(other.a(1, "")));

			// the glue key's constructor loads through the same core; the password-protected private key comes back whole
			var loaded = new SBSSHTypes.SSHKey(priv, 0, priv.Length, "secret");
			Assert.True(loaded.IsPrivate);
			Assert.Equal(key.FingerprintSHA256, loaded.FingerprintSHA256);
			Assert.Equal(key.ECCD, loaded.ECCD);

			// a public key text is taken when the private reading fails
			var pubOnly = new sbx200gp(null, null);
			pubOnly.a(Encoding.ASCII.GetBytes(pub), "");
			Assert.False(pubOnly.f().IsPrivate);
			Assert.Equal(key.FingerprintSHA256, pubOnly.f().FingerprintSHA256);
			var e = Assert.Throws<sbx200n>(() => pubOnly.a(0, ""));
			Assert.Equal(34603009, e.a());
		}

		[Fact]
		public void KeyManagerCoreDropsTheKeyOnUnreadableInputAndRefusesUnknownAlgorithms()
		{
			var core = new sbx200gp(null, null);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.a(1, "")).a());
			Assert.ThrowsAny<sbx200n>(() => core.a(Encoding.ASCII.GetBytes("not a key"), ""));
			Assert.Null(core.f());
			Assert.Equal(1048577, Assert.Throws<sbx200n>(() => core.a("GOST", "", "", 256)).a());
			Assert.Equal(1048577, Assert.Throws<sbx200n>(() => core.a("EDDSA", "NISTP256", "", 0)).a());
		}

		[Fact]
		public void SshSettingsGlueAppliesAlgorithmListsInOrderOntoAConnection()
		{
			var settings = new sbx200f1();
			settings.SetVersions(7);
			Assert.Equal(3, settings.GetVersions());
			Assert.Equal(1048580, Assert.Throws<sbx200n>(() => settings.SetBaseConfiguration(4)).a());
			settings.SetEncryptionAlgorithms("-all,aes256-ctr;+aes128-ctr;-aes128-ctr;aes192-ctr");
			settings.SetSoftwareName("");
			settings.SetCompressionLevel(3);
			var copy = (sbx200f1)settings.Clone();

			var client = new SBSSHClient.TElSSHClient();
			string name = client.SoftwareName;
			copy.a(client);
			string[] ciphers = SBSSHConstants.__Global.SSH2CipherStrings;
			int aes256 = Array.IndexOf(ciphers, "aes256-ctr"), aes128 = Array.IndexOf(ciphers, "aes128-ctr"), aes192 = Array.IndexOf(ciphers, "aes192-ctr");
			for (int k = 0; k <= 36; k++)
				Assert.Equal(k == aes256 || k == aes192, client.get_EncryptionAlgorithms(k));
			// earlier names rank higher; a disabled name takes no priority
			Assert.Equal(10000, client.get_EncryptionAlgorithmPriorities(aes256));
			Assert.Equal(9999, client.get_EncryptionAlgorithmPriorities(aes128));
			Assert.Equal(9998, client.get_EncryptionAlgorithmPriorities(aes192));
			Assert.Equal(name, client.SoftwareName);
			Assert.Equal(3, client.CompressionLevel);
		}

		[Fact]
		public void SshClientComponentRefusesWithoutLicence()
		{
			using (var client = new Sshclient())
			{
				Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.ThrowsAny<Exception>(
					() => client.Connect("127.0.0.1", 22)).GetBaseException());
			}
		}

		[Fact]
		public void SshTermGlueReadsAndWritesTheClientTerminalThroughTheSettingsInterface()
		{
			var ssh = new SBSimpleSSH.TElSimpleSSHClient();
			ssh.TerminalInfo = new SBSSHTerm.TElTerminalInfo();
			var term = new sbx200gn();
			Assert.Equal(0, term.Cols);
			term.Cols = 80;
			Assert.Equal(0, term.Cols);

			term.a(new SSHTerminalSettings(ssh));
			term.Cols = 132;
			term.Rows = 43;
			term.Width = 640;
			term.Protocol = "xterm";
			term.RequestPty = true;
			term.EOLChar = new byte[] { 13, 10 };
			Assert.Equal(132, ssh.TerminalInfo.Cols);
			Assert.Equal(43, ssh.TerminalInfo.Rows);
			Assert.Equal(640, ssh.TerminalInfo.Width);
			Assert.Equal("xterm", ssh.TerminalInfo.TerminalType);
			Assert.True(ssh.RequestTerminal);
			Assert.Equal(new byte[] { 13, 10 }, term.EOLChar);

			// a copy views the same terminal; letting go leaves the defaults
			var copy = (sbx200gn)term.ex();
			Assert.Equal(132, copy.Cols);
			term.o();
			Assert.Equal("", term.Protocol);
		}

		[Fact]
		public void KeyManagerCoreGeneratesRsaAndEd25519Keys()
		{
			var core = new sbx200gp(null, null);
			core.a("RSA", "", "", 1024);
			Assert.Equal("RSA", core.f().Algorithm);
			Assert.Equal(1024, core.f().Bits);
			byte[] priv = core.a(0, "");
			var back = new sbx200gp(null, null);
			back.a(priv, "");
			Assert.True(back.f().IsPrivate);
			Assert.Equal(core.f().RSAModulus, back.f().RSAModulus);

			core.a("ECDSA", "", "", 384);
			Assert.Equal("NISTP384", core.f().Curve);

			core.a("EDDSA", "CURVE25519", "", 0);
			Assert.Equal("EDDSA", core.f().Algorithm);
			byte[] edPublic = core.a(1, "");
			Assert.StartsWith("ssh-ed25519 ", Encoding.ASCII.GetString(edPublic));
			Assert.Equal(32, core.f().EdPublic.Length);
			Assert.True(core.f().IsPrivate);
		}
	}
}
