using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// PDF components, Archivewriter and the SAML wrappers; no licence key is set in these tests.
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

		[Fact]
		public void SamlReaderRefusesWithoutLicenceAndItsCoreComparesIdTexts()
		{
			using (var reader = new Samlreader())
			{
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => reader.Open("<samlp:LogoutRequest/>"));
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => reader.CompareIDs("Value=a", "Value=a"));
			}
			using var core = new nsoftware.IPWorksSSL.sbx200e9(null, null);
			// key order and case do not matter; a segment without '=' is the value
			Assert.True(core.b("Format=urn:f;Value=alice", "value=alice;format=urn:f"));
			Assert.False(core.b("Format=urn:f;Value=alice", "Format=urn:f;Value=bob"));
			Assert.Equal("urn:f", core.a("Value=alice;Format=urn:f", "Format"));
			Assert.Equal(1048580, Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => core.a("Value=alice", "Colour")).a());
		}

		[Fact]
		public void PdfSignatureWrapperReachesTheGlueSlotsByTheirRules()
		{
			using var sig = new PDFSignature();
			// the hash algorithm slot falls back to SHA256 when cleared; the filter slot keeps what it is given
			sig.HashAlgorithm = "";
			sig.FilterName = "Adobe.PPKLite";
			Assert.Equal("SHA256", sig.HashAlgorithm);
			Assert.Equal("Adobe.PPKLite", sig.FilterName);
			// allowed changes keep only the two change bits
			sig.AllowedChanges = (PDFSignatureAllowedChanges)7;
			Assert.Equal(PDFSignatureAllowedChanges.psacAll, sig.AllowedChanges);
			sig.Certification = true;
			sig.Page = 2;
			var copy = (PDFSignature)sig.Clone();
			sig.Page = 5;
			Assert.True(copy.Certification);
			Assert.Equal(2, copy.Page);
		}

		sealed class PagedDocument : SBPDF.TElPDFDocument
		{
			public PagedDocument(int pages)
			{
				for (int i = 0; i < pages; i++)
					FPageInfos.Add(new SBPDF.TElPDFPageInfo());
			}
		}

		[Fact]
		public void PdfSignatureGlueListsOnlyTheFlaggedPages()
		{
			var sig = new SBPDF.TElPDFSignature(new PagedDocument(3));
			var glue = new sbx200.sbx200ef();
			// a new signature is placed on the first page only
			glue.a(sig);
			Assert.Equal("0", glue.co());
			sig.WidgetProps[1] = true;
			glue.a(sig);
			Assert.Equal("0,1", glue.co());
			sig.WidgetProps[0] = false;
			sig.WidgetProps[2] = true;
			glue.a(sig);
			Assert.Equal("1,2", glue.co());
		}
	}
}
