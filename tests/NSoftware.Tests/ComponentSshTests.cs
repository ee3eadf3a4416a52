using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// SSH/SFTP components (sbg1n): the SSH key manager core and the glue SSH key over the native TElSSHKey; no licence key is set.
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
	}
}
