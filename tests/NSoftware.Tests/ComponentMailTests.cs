using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Mail and PKI components over their glue cores, item wrappers over the glue objects; no licence key is set.
	public class ComponentMailTests
	{
		[Fact]
		public void CrlmanagerOverTheGlueManagerRefusesWithoutLicence()
		{
			using var m = new Crlmanager();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => m.Load(new byte[] { 0x30, 0x00 }));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => m.Validate());
		}

		[Fact]
		public void MailMessageWrapperKeepsItsFieldsInTheGlueMessage()
		{
			using var msg = new MailMessage();
			msg.From = "Alice <alice@example.test>";
			msg.SendTo = "bob@example.test, carol@example.test";
			msg.Subject = "Hello";
			msg.Priority = MailPriorities.mpHigh;
			// address text is parsed into the glue's address lists and written back from them
			Assert.Contains("alice@example.test", msg.From);
			Assert.Contains("bob@example.test", msg.SendTo);
			Assert.Contains("carol@example.test", msg.SendTo);
			Assert.Equal(MailPriorities.mpHigh, msg.Priority);
			// the glue message takes priorities 0..4 only
			var err = Assert.Throws<SecureBlackboxException>(() => msg.Priority = (MailPriorities)7);
			Assert.Equal(1048580, err.Code);
			Assert.Equal(MailPriorities.mpHigh, msg.Priority);

			var copy = (MailMessage)msg.Clone();
			copy.Subject = "Other";
			Assert.Equal("Hello", msg.Subject);
			Assert.Contains("carol@example.test", copy.SendTo);
		}

		[Fact]
		public void UserAccountWrapperReachesTheUniversalUser()
		{
			using var acc = new UserAccount();
			acc.Username = "alice";
			acc.HashAlgorithm = "SHA256";
			acc.Data = "note";
			acc.SharedSecret = new byte[] { 1, 2, 3 };
			Assert.Equal("alice", acc.Username);
			Assert.Equal("SHA256", acc.HashAlgorithm);
			Assert.Equal("note", acc.Data);
			Assert.Equal(new byte[] { 1, 2, 3 }, acc.SharedSecret);

			var list = new UserAccountList();
			list.Add(acc);
			var copy = (UserAccount)acc.Clone();
			copy.Username = "bob";
			Assert.Equal("alice", acc.Username);
			Assert.Equal("alice", list[0].Username);
		}

		[Fact]
		public void CompressorComponentsAndEngineRefuseWithoutLicence()
		{
			using var c = new Messagecompressor();
			c.InputBytes = new byte[] { 1, 2, 3 };
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Compress());
			// the engine written under the glue keeps the library's check as its decompressor does
			var engine = new SBMessages.TElMessageCompressor(null);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Compress(new System.IO.MemoryStream(new byte[] { 1 }), new System.IO.MemoryStream()));
			using var ring = new Pgpkeyring();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => ring.AddFromFile("none.asc"));
			// the SMTP client component over its glue core: the check comes before any socket is opened
			using var smtp = new Smtpclient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => smtp.Connect("127.0.0.1", 25));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => smtp.SendMessage());
			// the message verifier over its glue core (sbx200dd) and the OCSP manager over the glue's OCSP manager core
			using var verifier = new Messageverifier();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
			using var ocsp = new Ocspmanager();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => ocsp.LoadFromBytes(new byte[] { 0x30, 0x00 }));
		}

		[Fact]
		public void UserManagerCoreStoresAccountsInAPasswordProtectedUsersFile()
		{
			using var um = new Usermanager();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => um.Load("users.dat", "pw"));

			var core = new sbx200gx(null, null);
			core.f().Add(new SBUserStorage.sbx200hx("alice", "secret1", 0, 0, "/a", new byte[0]));
			core.f().Add(new SBUserStorage.sbx200hx("bob", "secret2", 10, 20, "/b", new byte[0]));
			var file = new System.IO.MemoryStream();
			core.a(file, "pw");

			var other = new sbx200gx(null, null);
			file.Position = 0;
			other.b(file, "pw");
			Assert.Equal(2, other.f().Count);
			Assert.Equal("bob", other.f().a(1).c());
			Assert.Equal(core.f().a(1).e(), other.f().a(1).e());
			Assert.Equal(20, other.f().a(1).h());

			// one user's data blob onto another account
			var one = new System.IO.MemoryStream();
			other.a(0, one);
			one.Position = 0;
			other.b(1, one);
			Assert.Equal("alice", other.f().a(1).c());
			Assert.Equal(other.f().a(0).e(), other.f().a(1).e());

			// an absent list (set to null) is refused before saving
			other.a((sbx200ap)null);
			Assert.Null(other.f());
			var err = Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => other.a(new System.IO.MemoryStream(), "pw"));
			Assert.Equal(1048578, err.a());
		}

		// The Mailwriter component; its address wrappers stand on the glue's address (sbx200cu) and list (sbx200cs).
		[Fact]
		public void MailwriterTakesMessageAndAddressesThenRefusesToAttachOrSaveWithoutLicence()
		{
			using var w = new Mailwriter();
			var from = new MailAddressList();
			from.Add(new MailAddress("Alice", "alice@example.test"));
			from.Add(new MailAddress("carol@example.test"));
			w.From = from;
			w.Sender = new MailAddress("Desk", "desk@example.test");
			w.SendTo.Add(new MailAddress("bob@example.test"));
			w.Cc.Add(new MailAddress("Dan", "dan@example.test"));
			w.Bcc.Add(new MailAddress("eve@example.test"));
			w.ReplyTo.Add(new MailAddress("list@example.test"));
			w.Message.Subject = "Hello";
			w.Message.PlainText = "Body";

			// each header reached the glue message the core writes its header from
			MailMessage m = w.Message;
			Assert.Equal("\"Alice\" <alice@example.test>, carol@example.test", m.From);
			Assert.Equal("\"Desk\" <desk@example.test>", m.Sender);
			Assert.Equal("bob@example.test", m.SendTo);
			Assert.Equal("\"Dan\" <dan@example.test>", m.Cc);
			Assert.Equal("eve@example.test", m.Bcc);
			Assert.Equal("list@example.test", m.ReplyTo);
			Assert.Equal("Hello", m.Subject);

			Assert.Throws<SBBaseClasses.EElLicenseError>(() => w.AttachBytes(new byte[] { 1, 2, 3 }));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => w.SaveToBytes());
		}

		[Fact]
		public void MailAddressWrappersStandOnTheMailwritersGlueAddresses()
		{
			using var w = new Mailwriter();
			// the wrapper list over the core's own list: an added address stays live in it, group names reach the message
			MailAddressList to = w.SendTo;
			var bob = new MailAddress("bob@example.test");
			to.Add(bob);
			to.Insert(0, new MailAddress("Ann", "ann@example.test"));
			bob.DisplayName = "Bob";
			bob.GroupName = "team";
			Assert.True(to.Contains(bob));
			Assert.Equal("\"Ann\" <ann@example.test>, \"team\": \"Bob\" <bob@example.test>;", w.Message.SendTo);
			to.Remove(bob);
			Assert.Equal("\"Ann\" <ann@example.test>", w.Message.SendTo);

			// message text parsed by the core is read through the wrappers
			w.Message.From = "Carol <carol@example.test>";
			w.Message.Sender = "desk@example.test";
			Assert.Equal("Carol", w.From[0].DisplayName);
			Assert.Equal("carol@example.test", w.From[0].Address);
			Assert.Equal("desk@example.test", w.Sender.Address);

			// assigning a list copies its addresses into the core's list; the glue address refuses an empty address
			var cc = new MailAddressList();
			var dan = new MailAddress("dan@example.test");
			cc.Add(dan);
			w.Cc = cc;
			dan.Address = "other@example.test";
			Assert.Equal("dan@example.test", w.Cc[0].Address);
			var err = Assert.Throws<SecureBlackboxException>(() => dan.Address = " ");
			Assert.Equal(1048577, err.Code);
		}

		[Fact]
		public void DisposingAnAddressReadFromTheMailwriterLeavesItsEntry()
		{
			using var w = new Mailwriter();
			w.SendTo.Add(new MailAddress("Ann", "ann@example.test"));
			w.Message.Sender = "desk@example.test";
			w.SendTo[0].Dispose();
			foreach (MailAddress a in w.SendTo)
				a.Dispose();
			w.Sender.Dispose();
			Assert.Equal("ann@example.test", w.SendTo[0].Address);
			Assert.Equal("Ann", w.SendTo[0].DisplayName);
			Assert.Equal("desk@example.test", w.Sender.Address);
		}

		/// <summary>The mail writer core with its structure step opened for the test.</summary>
		private sealed class OpenMailWriterCore : sbx200cw
		{
			public OpenMailWriterCore() : base(null, null) { }
			public SBMIME.TElMessagePart Structure()
			{
				var msg = new SBMIME.TElMessage(false, "");
				SetupStructure(msg);
				return msg.MainPart;
			}
		}

		[Fact]
		public void MailWriterCoreTypesAnUntypedAttachmentAsApplicationOnEveryWrite()
		{
			// an attachment with no content type, written alone and then beside another one, twice over
			var core = new OpenMailWriterCore();
			var attachment = new global::sbx200id();
			attachment.Data = new byte[] { 1, 2, 3 };
			core.k().Add(attachment);
			for (int pass = 0; pass < 2; pass++)
			{
				SBMIME.TElMessagePart alone = core.Structure();
				Assert.Equal("application/octet-stream", alone.ContentType + "/" + alone.ContentSubtype);
			}
			Assert.Equal("", attachment.ContentType);
			var other = new global::sbx200id();
			other.Data = new byte[] { 4 };
			other.ContentSubtype = "pdf";
			core.k().Add(other);
			for (int pass = 0; pass < 2; pass++)
			{
				SBMIME.TElMessagePart mixed = core.Structure();
				Assert.Equal("application/octet-stream", mixed.GetPart(0).ContentType + "/" + mixed.GetPart(0).ContentSubtype);
				Assert.Equal("application/pdf", mixed.GetPart(1).ContentType + "/" + mixed.GetPart(1).ContentSubtype);
			}
		}
	}
}
