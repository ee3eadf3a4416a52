using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Mail, PGP and message components (sbg1o): components over their glue cores, item wrappers over the glue objects;
	// no licence key is set, so every gated call ends in the licence error.
	public class ComponentPgpMailTests
	{
		[Fact]
		public void ImapclientOverTheImapCoreRefusesWithoutLicence()
		{
			using var imap = new Imapclient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => imap.Connect("127.0.0.1", 143));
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
