using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Xadesverifier over the XAdES verifier core sbx200hd; no licence key is set in these tests.
	public class ComponentXadesVerifierTests
	{
		[Fact]
		public void XadesVerifierRefusesGatedCallsWithoutLicence()
		{
			using var verifier = new Xadesverifier();
			verifier.InputBytes = System.Text.Encoding.UTF8.GetBytes("<a/>");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.AddValidationDataRefs());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Config("NodeID"));
		}
	}
}
