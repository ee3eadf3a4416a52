using System;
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
	}
}
