using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// G1 documents side (sbg1g): components over their glue cores; no licence key is set in these tests.
	public class ComponentDocsTests
	{
		[Fact]
		public void OtpclientRefusesWithoutLicence()
		{
			using var otp = new Otpclient();
			otp.KeySecret = Encoding.ASCII.GetBytes("12345678901234567890");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => otp.GenerateHOTPPassword(1));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => otp.GenerateTOTPPassword(30, "SHA256"));
		}

		[Fact]
		public void OtpClientCoreChecksItsInputsBeforeTheGatedEngine()
		{
			using var core = new sbx200d1(null, null);
			// no key: refused by the core with the component's bad-parameter code
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.a(30, "SHA256")).a());
			core.KeySecret = Encoding.ASCII.GetBytes("12345678901234567890");
			core.PasswordLength = 0;
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.b(1)).a());
			// valid inputs reach the library's TOTP class, whose licence check refuses
			core.PasswordLength = 8;
			core.a("1970-01-01T00:00:59Z");
			Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.ThrowsAny<Exception>(() => core.a(30, "SHA256")).GetBaseException());
		}
	}
}
