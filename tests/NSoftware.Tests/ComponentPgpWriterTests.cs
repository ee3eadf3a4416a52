using System;
using System.IO;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentPgpWriterTests
	{
		/// <summary>The PGP writer core with its protected steps opened for the tests.</summary>
		class OpenWriterCore : PgpwriterCore
		{
			public OpenWriterCore(object owner = null) : base(owner, null) { }
			public void Collect(string folder, SBStringList.TElStringList files) { CollectFolderFiles(folder, files); }
			public SBPGP.TSBPGPEncryptionType Prepare() { PrepareWriter(); return writer.EncryptionType; }
			public SBPGPKeys.TElPGPKeyring EncryptionKeyring { get { return encryptingKeyring; } }
		}

		static global::PGPKey NewPublicKey()
		{
			var secret = new SBPGPKeys.TElPGPSecretSubkey();
			secret.Generate("", 1024, 1, false, 0);
			var key = new SBPGPKeys.TElPGPPublicKey();
			key.ImportKeyMaterial(secret.ExportKeyMaterial(true), DateTime.UtcNow, 4, 0);
			var glueKey = new global::PGPKey();
			glueKey.b(key);
			return glueKey;
		}

		[Fact]
		public void PgpwriterRefusesWithoutLicence()
		{
			using var writer = new Pgpwriter();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.Encrypt(new byte[] { 1, 2, 3 }, 0, 3));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.SignString("text", false));
		}

		[Fact]
		public void CoreMapsOptionNamesAndConfigSettingsToTheEngine()
		{
			using var core = new PgpwriterCore(null, null);
			core.set_CompressionAlgorithm("zlib");
			Assert.Equal("Zlib", core.get_CompressionAlgorithm());
			core.set_EncryptionAlgorithm("aes256");
			Assert.Equal("AES256", core.get_EncryptionAlgorithm());
			core.set_HashAlgorithm("");
			Assert.Equal("Auto", core.get_HashAlgorithm());
			core.set_Protection(2);
			Assert.Equal(2, core.get_Protection());
			core.set_Timestamp("2024-05-01T12:00:00Z");
			Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0), SBUtils.__Global.ISO8601TimeToDateTime(core.get_Timestamp()));
			core.set_Timestamp("");
			Assert.Equal("", core.get_Timestamp());
			// only the first passphrase of the engine is set and read
			core.set_Passphrase("one");
			core.set_Passphrase("two");
			Assert.Equal("two", core.get_Passphrase());

			// settings by name (names fold case; unknown ones go to the toolkit-wide settings)
			Assert.Equal("", core.Config("useoldpackets=yes"));
			Assert.Equal("True", core.Config("UseOldPackets"));
			core.Config("PasswordAttempts=5");
			Assert.Equal("5", core.Config("PasswordAttempts"));
			core.Config("PasswordAttempts=many");
			Assert.Equal("5", core.Config("PasswordAttempts"));
			core.Config("SignBufferingMethod=0");
			Assert.Equal("0", core.Config("SignBufferingMethod"));
			core.Config("TempPath=/tmp/pgp");
			Assert.Equal("/tmp/pgp", core.Config("TempPath"));
		}

		[Fact]
		public void PgpwriterKeepsACopyOfTheKeyListsItIsGiven()
		{
			using var writer = new Pgpwriter();
			var given = new PGPKeyList();
			given.Add(new nsoftware.SecureBlackbox.PGPKey());
			given.Add(new nsoftware.SecureBlackbox.PGPKey());
			writer.EncryptingKeys = given;
			given.Clear();
			PGPKeyList held = writer.EncryptingKeys;
			Assert.Equal(2, held.Count);
			// the list handed out goes back unchanged; null clears the keys
			writer.EncryptingKeys = held;
			Assert.Equal(2, writer.EncryptingKeys.Count);
			writer.SigningKeys = null;
			Assert.Null(writer.SigningKeys);
		}

		[Fact]
		public void CoreTakesTheEnabledKeysAndPicksTheEncryptionType()
		{
			// the component as the core's owner takes the core's hook after each preparation
			using var owner = new Pgpwriter();
			string hook = null;
			owner.OnSupercoreIntercept += (sender, e) => hook = e.Id + ":" + (e.Obj is SBPGP.TElPGPWriter);
			using var core = new OpenWriterCore(owner);
			Assert.Equal(SBPGP.TSBPGPEncryptionType.etPassphrase, core.Prepare());
			Assert.Equal("PGPWriter.AfterPrepareWriter.PGPWriter:True", hook);
			var keys = new SBUtils.sbx200eo();
			keys.Add(NewPublicKey());
			keys.Add(NewPublicKey());
			core.set_EncryptingKeys(keys);
			Assert.Equal(SBPGP.TSBPGPEncryptionType.etPublicKey, core.Prepare());
			Assert.Equal(2, core.EncryptionKeyring.PublicCount);
			// a disabled key stays out of the keyring; a passphrase as well as keys encrypts to both
			core.get_EncryptingKeys()[1].NativePublicKey.Enabled = false;
			core.set_Passphrase("pw");
			Assert.Equal(SBPGP.TSBPGPEncryptionType.etBoth, core.Prepare());
			Assert.Equal(1, core.EncryptionKeyring.PublicCount);
			Assert.Equal(keys[0].KeyID, SBPGPUtils.__Global.KeyID2Str(core.EncryptionKeyring[0].KeyID(), true));
			Assert.True(core.EncryptionKeyring[0].Enabled);
		}

		[Fact]
		public void CoreCollectsTheFilesOfAFolderAndChecksItsArguments()
		{
			string root = Path.Combine(Path.GetTempPath(), "pgpw-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "sub", "empty"));
			File.WriteAllText(Path.Combine(root, "a.txt"), "a");
			File.WriteAllText(Path.Combine(root, "sub", "b.txt"), "b");
			try
			{
				using var core = new OpenWriterCore();
				var files = new SBStringList.TElStringList();
				core.Collect(root, files);
				Assert.Equal(2, files.Count);
				var found = new[] { files[0], files[1] };
				Array.Sort(found, StringComparer.Ordinal);
				Assert.Equal(Path.Combine(root, "a.txt"), found[0]);
				Assert.Equal(Path.Combine(root, "sub", "b.txt"), found[1]);

				// argument errors come before the engine (and its licence check)
				Assert.Equal(27262977, Assert.Throws<sbx200n>(() => core.EncryptFolder(Path.Combine(root, "none"), Path.Combine(root, "out.pgp"))).a());
				Assert.Equal(27262977, Assert.Throws<sbx200n>(() => core.SignFile(Path.Combine(root, "none.txt"), Path.Combine(root, "out.pgp"), false)).a());
				Assert.Equal(1048577, Assert.Throws<sbx200n>(() => core.EncryptFile("", Path.Combine(root, "out.pgp"))).a());
				Assert.Equal(1048577, Assert.Throws<sbx200n>(() => core.EncryptStream(null, new MemoryStream())).a());
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}
	}
}
