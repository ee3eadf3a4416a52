using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// G1 mail/PKI side (sbg1f): components over their glue cores, item wrappers over the glue objects; no licence key is set.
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
	}
}
