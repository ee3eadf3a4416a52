using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Document components over their glue cores; no licence key is set in these tests.
	public class ComponentDocsTests
	{
		[Fact]
		public void OtpClientAndServerRefuseWithoutLicence()
		{
			using var otp = new Otpclient();
			otp.KeySecret = Encoding.ASCII.GetBytes("12345678901234567890");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => otp.GenerateHOTPPassword(1));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => otp.GenerateTOTPPassword(30, "SHA256"));
			using var server = new Otpserver();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => server.IsTOTPPasswordValid(otp.KeySecret, 8, 30, "SHA1", "94287082"));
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

		[Fact]
		public void SamlSpServerKeepsBindingsAsLibraryBitsAndRefusesStartWithoutLicence()
		{
			using var sp = new Samlspserver();
			// library defaults (redirect out, POST preferred in, ACS on artifact/POST/redirect) in the component's terms
			Assert.Equal("+Artifact,+POST,+Redirect", sp.AssertionConsumerServiceBindings);
			Assert.Equal(SamlspserverSPToIDPBindings.csbtRedirect, sp.SPToIDPBinding);
			Assert.Equal(SamlspserverPreferredIDPToSPBindings.csbtPOST, sp.PreferredIDPToSPBinding);
			// a set is built from none, item by item; "-" takes a binding out again
			sp.AssertionConsumerServiceBindings = "+POST, redirect,-POST,+SOAP";
			Assert.Equal("+Redirect,+SOAP", sp.AssertionConsumerServiceBindings);
			sp.PreferredIDPToSPBinding = SamlspserverPreferredIDPToSPBindings.csbtArtifact;
			Assert.Equal(SamlspserverPreferredIDPToSPBindings.csbtArtifact, sp.PreferredIDPToSPBinding);
			Assert.Throws<SecureBlackboxSamlspserverException>(() => sp.SingleLogoutServiceBindings = "+Carrier");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => sp.Start());
		}

		[Fact]
		public void ArchiveReaderAndCadesSignerRefuseWithoutLicence()
		{
			using var reader = new Archivereader();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => reader.OpenBytes(1, new byte[] { 0x50, 0x4B, 5, 6 }));
			using var signer = new Cadessigner();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign(0, false));
		}

		[Fact]
		public void PdfEncryptorCoreChecksItsInputBeforeTheGatedDocument()
		{
			using (var enc = new Pdfencryptor())
			{
				enc.InputBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n");
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => enc.Encrypt());
			}
			using var core = new sbx200j7.sbx200ec(null, null);
			// no input at all, then a file and a stream at once: refused by the PDF base before anything opens
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.y()).a());
			core.s("/nonexistent/in.pdf");
			core.c(new System.IO.MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.y()).a());
			// a named file that is not there
			core.c((System.IO.Stream)null);
			Assert.Equal(26214401, Assert.Throws<sbx200n>(() => core.y()).a());
			// a valid input reaches the library's document, whose open is licence-gated
			core.s("");
			core.b(Encoding.ASCII.GetBytes("%PDF-1.4\n"));
			Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.ThrowsAny<Exception>(() => core.y()).GetBaseException());
		}

		[Fact]
		public void XmlNamespaceListKeepsGlueEntriesAndClonesApart()
		{
			var list = new XMLNamespaceList();
			list.Add(new XMLNamespace("ds", "http://www.w3.org/2000/09/xmldsig#"));
			list.Add(new XMLNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#"));
			// the wrapper list stores the glue entries in the glue's typed list
			var glue = Assert.IsType<sbx200ge>(typeof(XMLNamespaceList).GetMethod("GetUnderlyingObject",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(list, null));
			Assert.Equal("xades", glue.a(1).Prefix);
			Assert.Equal("http://www.w3.org/2000/09/xmldsig#", list[0].URI);
			var copy = (XMLNamespaceList)list.Clone();
			copy[0].Prefix = "dsig";
			Assert.Equal("dsig", copy[0].Prefix);
			Assert.Equal("ds", list[0].Prefix);
			// a glue list of another kind is refused on assignment
			Assert.ThrowsAny<Exception>(() => glue.c(new sbx200hh()));
		}

		[Fact]
		public void OfficeEncryptorRefusesWithoutLicenceAndItsCoreChecksTargetsAndInput()
		{
			using (var enc = new Officeencryptor())
			{
				enc.InputBytes = new byte[] { 0xD0, 0xCF, 0x11, 0xE0 };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => enc.Encrypt());
			}
			using var core = new nsoftware.SecureBlackbox.OfficeEncryptor.sbx200dq(null, null);
			// the component's short names reach the core: an output file and an output stream at once are refused
			core.a("out.docx");
			core.a(new System.IO.MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ad()).a());
			// no input: refused by the Office base before a document is made
			core.a((System.IO.Stream)null);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ad()).a());
		}

		[Fact]
		public void AuthenticodeSignerRefusesWithoutLicenceAndItsCoreAnswersTheComponentNames()
		{
			using (var signer = new Authenticodesigner())
			{
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			}
			using var core = new AuthenticodeSignerImpl(null, null);
			// the component's names: h(string) is the signature URL (not the base's sync-root h(object)), h() signs
			core.h("https://example.test/info");
			Assert.Equal("https://example.test/info", core.ab());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.h()).a());
			core.e("/nonexistent/setup.exe");
			Assert.Equal(28311553, Assert.Throws<sbx200n>(() => core.h()).a());
		}
	}
}
