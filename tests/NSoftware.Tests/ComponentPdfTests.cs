using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// PDF components, Archivewriter and the SAML wrappers (sbg1k); no licence key is set in these tests.
	public class ComponentPdfTests
	{
		[Fact]
		public void ArchivewriterRefusesWithoutLicence()
		{
			using var writer = new Archivewriter();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.CreateNew((int)ArchivewriterArchiveTypes.aftZip));
		}

		[Fact]
		public void PdfDecryptorRefusesWithoutLicence()
		{
			using (var dec = new Pdfdecryptor())
			{
				dec.InputBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n");
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => dec.Decrypt());
			}
		}

		[Fact]
		public void PdfSignerAndVerifierRefuseWithoutLicence()
		{
			using var signer = new Pdfsigner();
			signer.InputBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			using var verifier = new Pdfverifier();
			verifier.InputBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
		}

		[Fact]
		public void PdfSignerCoreKeepsOptionSetsAsSettingText()
		{
			using var core = new sbb.sbx200ee(null, null);
			// defaults: PAdES options 33, signature options 0, no extension identifier
			Assert.Equal("UseSigningCertificateV2,CompressDSS", core.ce("PAdESOptions"));
			core.ce("PAdESOptions=CreateVRIDictionaries,CompressDSS");
			Assert.Equal("CreateVRIDictionaries,CompressDSS", core.ce("PAdESOptions"));
			core.ce("ExtensionIdentifierMode=ADBE");
			Assert.Equal("ADBE", core.ce("ExtensionIdentifierMode"));
			Assert.Equal(1048580, Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => core.ce("ExtensionIdentifierMode=sideways")).a());
		}

		[Fact]
		public void SamlItemListsStoreGlueItemsAndCloneThemApart()
		{
			var entries = new SAMLIDPEntryList();
			entries.Add(new SAMLIDPEntry { ProviderID = "https://idp.example/1", Name = "one" });
			var copy = (SAMLIDPEntryList)entries.Clone();
			copy[0].ProviderID = "https://idp.example/2";
			Assert.Equal("https://idp.example/1", entries[0].ProviderID);
			Assert.Equal("one", copy[0].Name);

			var statements = new SAMLAssertionStatementList();
			statements.Add(new SAMLAssertionStatement { StatementType = SAMLAssertionStatementTypes.csastAuthzDecision, AuthzDecision = SAMLDecisions.csadnDeny });
			var s = (SAMLAssertionStatement)((SAMLAssertionStatementList)statements.Clone())[0];
			Assert.Equal(SAMLAssertionStatementTypes.csastAuthzDecision, s.StatementType);
			Assert.Equal(SAMLDecisions.csadnDeny, s.AuthzDecision);
		}
	}
}
