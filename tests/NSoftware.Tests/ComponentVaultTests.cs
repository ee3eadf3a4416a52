using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Password vault: the vault core sbx200d5 over its entry sbx200v4 and key derivation sbx200v5.
	// No licence key is set: the message encryptor/decryptor behind encrypted values refuse, so the
	// round trips run on plain documents and the entry's own encoding.
	public class ComponentVaultTests
	{
		[Fact]
		public void PlainVaultRoundTripKeepsEntriesFieldsAndEncryptedFieldSlots()
		{
			var vault = new sbx200d5(null, null);
			vault.Title = "team";
			vault.q("Mail");
			vault.q("Bank");
			Assert.ThrowsAny<Exception>(() => vault.q("mail"));
			vault.a("Mail", "user", "alice", false);
			vault.a("Mail", "host", new byte[] { 0, 1, 255 }, false);
			byte[] saved = vault.ae();

			var loaded = new sbx200d5(null, null);
			loaded.g(saved);
			Assert.Equal("team", loaded.Title);
			Assert.Equal("Mail;Bank", loaded.ag());
			Assert.Equal("user;host", loaded.a("Mail", true));
			Assert.Equal("alice", loaded.b("Mail", "user"));
			Assert.Equal(new byte[] { 0, 1, 255 }, loaded.a("Mail", "host"));
			Assert.Equal("", loaded.a("Bank", true));
			Assert.ThrowsAny<Exception>(() => loaded.a("Mail", "pin"));

			// an entry keeps plain and encrypted fields apart through its own ASN.1 form
			var entry = new sbx200v4();
			entry.Title = "Bank";
			entry.Prop.Add(SBStrUtils.__Global.StrToUTF8("login"), SBStrUtils.__Global.StrToUTF8("bob"), 0);
			entry.EncProp.Add(SBStrUtils.__Global.StrToUTF8("pin"), new byte[] { 9, 8, 7 }, 0);
			entry.Key = new byte[24];
			var tag = new SBASN1Tree.TElASN1ConstrainedTag();
			entry.a(tag);
			var back = new sbx200v4();
			back.b(tag);
			Assert.Equal("Bank", back.Title);
			Assert.Equal(1, back.Prop.Count);
			Assert.Equal("login", SBStrUtils.__Global.UTF8ToStr(back.Prop.get_OIDs(0)));
			Assert.Equal("bob", SBStrUtils.__Global.UTF8ToStr(back.Prop[0]));
			Assert.Equal(1, back.EncProp.Count);
			Assert.Equal("pin", SBStrUtils.__Global.UTF8ToStr(back.EncProp.get_OIDs(0)));
			Assert.Equal(new byte[] { 9, 8, 7 }, back.EncProp[0]);
			Assert.Empty(back.Key);

			// a damaged document is refused and leaves the vault empty
			saved[saved.Length - 1] ^= 0xFF;
			saved[4] ^= 0xFF;
			Assert.ThrowsAny<Exception>(() => loaded.g(saved));
			Assert.Equal("", loaded.ag());
		}

		[Fact]
		public void PasswordKeyIsPbkdf2OfPasswordAndSaltAndEncryptionIsGatedByTheLicence()
		{
			byte[] k1 = sbx200v5.a("secret", "salt-1");
			Assert.Equal(24, k1.Length);
			Assert.Equal(k1, sbx200v5.a("secret", "salt-1"));
			Assert.NotEqual(k1, sbx200v5.a("secret", "salt-2"));
			Assert.NotEqual(k1, sbx200v5.a("Secret", "salt-1"));

			var vault = new sbx200d5(null, null);
			vault.Password = "secret";
			Assert.Equal(sbx200v5.a("secret", ""), vault.Key);
			vault.q("Mail");
			vault.EntryPassword = "entry";
			// encrypting an entry value or the whole document needs the licensed message encryptor
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => vault.a("Mail", "pin", "1234", true));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => vault.ae());
			vault.Password = "";
			Assert.Empty(vault.Key);
		}

		[Fact]
		public void PasswordvaultComponentRefusesWithoutLicence()
		{
			using var v = new Passwordvault();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.AddEntry("Mail"));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.ListEntries());
		}
	}
}
