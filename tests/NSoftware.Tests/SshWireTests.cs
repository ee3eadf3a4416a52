using System;
using Xunit;
using SBBaseClasses;
using W = SBSSHUtils.__Global;

namespace NSoftware.Tests
{
	public class SshWireTests
	{
		[Fact]
		public void MpintsAndStringsFollowTheSshEncoding()
		{
			// RFC 4251 section 5 examples
			Assert.Equal(new byte[] { 0, 0, 0, 0 }, W.WriteSSH2MPInt(new byte[] { 0, 0 }, 2));
			Assert.Equal(new byte[] { 0, 0, 0, 8, 0x09, 0xa3, 0x78, 0xf9, 0xb2, 0xe3, 0x32, 0xa7 },
				W.WriteSSH2MPInt(new byte[] { 0x09, 0xa3, 0x78, 0xf9, 0xb2, 0xe3, 0x32, 0xa7 }, 8));
			byte[] p80 = W.WriteSSH2MPInt(new byte[] { 0x80 }, 1);
			Assert.Equal(new byte[] { 0, 0, 0, 2, 0x00, 0x80 }, p80);

			byte[] blob = SBUtils.__Global.SBConcatArrays(W.WriteString(SBUtils.__Global.BytesOfString("ssh-rsa"), false), p80);
			Assert.Equal("ssh-rsa", W.ReadString(blob, 0, blob.Length));
			int lr = 0;
			byte[] v = W.ReadSSH2MPInt(blob, 11, blob.Length, ref lr);
			Assert.Equal(new byte[] { 0x80 }, v);
			Assert.Equal(blob.Length, 11 + v.Length + lr);
		}

		[Fact]
		public void ReadsPastTheDeclaredSizeFail()
		{
			byte[] s = W.WriteString(new byte[] { 1, 2, 3 }, false);
			Assert.Throws<ESecureBlackboxError>(() => W.ReadBuffer(s, 0, s.Length - 1));
			Assert.Throws<ESecureBlackboxError>(() => W.ReadLength(s, 4, s.Length));
		}

		[Fact]
		public void PacketNamesFollowMessageNumbers()
		{
			Assert.Equal("SSH2_MSG_KEXINIT", SBSSHConstants.__Global.GetSSHPacketNameByCode(20));
			Assert.StartsWith("SSH2_MSG_KEXDH_REPLY/", SBSSHConstants.__Global.GetSSHPacketNameByCode(31));
			Assert.Equal("SSH2_MSG_CHANNEL_DATA", SBSSHConstants.__Global.GetSSHPacketNameByCode(94));
			Assert.Equal("SSH2_MSG_<UNKNOWN>", SBSSHConstants.__Global.GetSSHPacketNameByCode(255));
		}
	}
}
