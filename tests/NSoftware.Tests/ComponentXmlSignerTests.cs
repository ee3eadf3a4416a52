using System;
using System.IO;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentXmlSignerTests
	{
		[Fact]
		public void XmlSignerRefusesSignWithoutLicence()
		{
			using var signer = new Xmlsigner();
			signer.InputBytes = System.Text.Encoding.UTF8.GetBytes("<doc/>");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
		}

		[Fact]
		public void XmlSignerCoreChecksInputOutputTypeAndCertificateBeforeSigning()
		{
			var core = new sbx200ha(null, null);
			// no input at all
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ex()).a());
			// input file and input stream both given
			string missing = Path.Combine(Path.GetTempPath(), "xml-signer-input-" + Guid.NewGuid().ToString("N") + ".xml");
			core.au(missing);
			core.a(new MemoryStream(new byte[] { 60 }));
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ex()).a());
			// the input file does not exist
			core.a((Stream)null);
			Assert.Equal(33554433, Assert.Throws<sbx200n>(() => core.ex()).a());
			// output file and output stream both given
			core.au("");
			core.d(System.Text.Encoding.UTF8.GetBytes("<doc/>"));
			core.av(missing);
			core.b(new MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ex()).a());
			// no signature type
			core.b((Stream)null);
			core.l(0);
			Assert.Equal("No signature type is specified", Assert.Throws<sbx200n>(() => core.ex()).Message);
			// no signing certificate for a local signature
			core.l(4);
			Assert.Equal("No signing certificate is provided", Assert.Throws<sbx200n>(() => core.ex()).Message);
			Assert.False(File.Exists(missing));
			// config names keep their values in the core
			core.ce("SignatureID=Sig1");
			Assert.Equal("Sig1", core.ce("SignatureID"));
			core.cj();
		}
	
		[Fact]
		public void XadesSignerRefusesSignAndUpgradeWithoutLicence()
		{
			using var signer = new Xadessigner();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Upgrade(2));
		}

		[Fact]
		public void XadesSignerCoreKeepsXadesSettingsAndChecksTheDocumentBeforeUpdating()
		{
			var core = new sbx200g9(null, null);
			core.a(3);
			core.b(2);
			core.a(true);
			Assert.Equal(3, core.g());
			Assert.Equal(2, core.h());
			Assert.True(core.f());
			// no input at all
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.f(1)).a());
			// a document without a signature
			core.d(System.Text.Encoding.UTF8.GetBytes("<doc><a>1</a></doc>"));
			Assert.Equal("Failed to load signature data", Assert.Throws<sbx200n>(() => core.g(2)).Message);
			core.cj();
		}
	}
}
