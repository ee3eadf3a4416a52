using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Mail, PGP and message components: components over their glue cores, item wrappers over the glue objects;
	// no licence key is set, so every gated call ends in the licence error.
	public class ComponentPgpMailTests
	{
		[Fact]
		public void MailClientsOverTheirCoresRefuseWithoutLicence()
		{
			using var imap = new Imapclient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => imap.Connect("127.0.0.1", 143));
			// the POP3 component over its core (nsoftware.SecureBlackbox.POP3.sbx200ev); its server info before a connection
			using var pop3 = new Pop3client();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => pop3.Connect("127.0.0.1", 110));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => pop3.ListMessages());
			Assert.False(pop3.ServerInfo.Available);
			Assert.Equal(-1, pop3.ServerInfo.ExpirationPeriod);
		}

		[Fact]
		public void MessageComponentsOverTheirGlueCoresRefuseWithoutLicence()
		{
			// encryptor (core sbx200c5), decryptor (sbx200c3), signer (secureblackbox.sbx200c7): the check comes first
			using var enc = new Messageencryptor();
			enc.InputBytes = new byte[] { 1, 2, 3 };
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => enc.Encrypt());
			using var dec = new Messagedecryptor();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => dec.Decrypt());
			using var signer = new Messagesigner();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Countersign());
			// the engine's countersigning itself starts at the licence check
			var engine = new SBMessages.TElMessageSigner(null);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Countersign(new System.IO.MemoryStream(new byte[] { 0x30, 0x00 }), new System.IO.MemoryStream()));
		}

		[Fact]
		public void PgpreaderOverItsCoreRefusesWithoutLicence()
		{
			// the PGP reader component over its glue core secureblackbox.sbx200eq
			using var reader = new Pgpreader();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => reader.DecryptAndVerify(new byte[] { 1, 2, 3 }, 0, 3));
		}

		[Fact]
		public void Pop3MessageListHandsOutTheGlueMessageInfosAndClonesThemApart()
		{
			// the POP3 core's list (sbx200ew) keeps the glue message infos (SBOpenPGPImpl.cs's MessageInfo, = sbx200ij)
			var list = new POP3MessageInfoList();
			var info = new MessageInfo();
			info.Index = 3;
			info.Size = 1234;
			info.UID = "uid-3";
			list.Add(info);
			// the glue list keeps a copy of what it is given
			info.UID = "changed";
			Assert.Equal(1234, list[0].Size);
			Assert.Equal("uid-3", list[0].UID);
			var copy = (POP3MessageInfoList)list.Clone();
			Assert.Equal(1, copy.Count);
			Assert.Equal("uid-3", copy[0].UID);
		}
	}
}
