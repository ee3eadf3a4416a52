using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Miscellaneous components: the qualified-info settings of the glue (sbx200lf over sbx200qn), the FTP listing struct.
	public class ComponentMiscTests
	{
		[Fact]
		public void QualifiedInfoSettingsFollowTheTrustedListRules()
		{
			var info = new sbx200lf();
			// CustomTSLs: comma list, blanks dropped, read back joined
			info.CustomTSLs = "https://a.example/tsl.xml, ,https://b.example/tsl.xml,";
			Assert.Equal("https://a.example/tsl.xml,https://b.example/tsl.xml", info.CustomTSLs);
			Assert.True(info.g());
			info.CustomTSLs = "";
			Assert.False(info.f());
			info.UseDefaultTSLs = true;
			Assert.True(info.f());

			// names the qualified info answers, and their empty value before any status was looked up
			Assert.True(sbx200qn.a("TSLTSPName"));
			Assert.True(sbx200qn.a("QualifiedStatus"));
			Assert.False(sbx200qn.a("CustomTSLs"));
			Assert.Equal("", info.b("TSLTSPServiceStatus"));

			// status URIs -> the components' sqs* codes
			Assert.Equal(Constants.sqsGranted, sbx200qn.b("http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted"));
			Assert.Equal(Constants.sqsAccredited, sbx200qn.b("http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited"));
			Assert.Equal(Constants.sqsNotInAccordance, sbx200qn.b("http://uri.etsi.org/TrstSvc/Svcstatus/notinaccord"));
			Assert.Equal(Constants.sqsNone, sbx200qn.b(""));
			Assert.Equal(Constants.sqsUnknown, sbx200qn.b("http://example.test/other"));
		}

		[Fact]
		public void FtpListStructKeepsIsoDateAndClampsCodes()
		{
			var when = new DateTime(2026, 12, 13, 22, 5, 9, DateTimeKind.Utc);
			var entry = new Nsoftware.NetStd.Spdnc.ListEntry("f.txt", "/d/f.txt", 12, 9, when, 2, "raw");
			Assert.Equal(0, entry.FileType);
			Assert.Equal(2, entry.EntryFormat);
			Assert.Equal(new sbx200bw("f.txt", "/d/f.txt", 12, 1, when, 2, "raw").FileDate, entry.FileDate);
			Assert.StartsWith("2026-12-13T22:05:09", entry.FileDate);
			Assert.Equal("", new Nsoftware.NetStd.Spdnc.ListEntry("n", "p", 0, 1, SBUtils.__Global.EmptyDateTime(), 1, "").FileDate);

			var copy = new Nsoftware.NetStd.Spdnc.ListEntry();
			copy.Assign(entry);
			Assert.Equal(entry.FileDate, copy.FileDate);
			Assert.Equal("/d/f.txt", copy.Path);
		}
	

		[Fact]
		public void XmlHelperCopiesReferencesAndMapsNames()
		{
			var library = new SBXMLSec.TElXMLReferenceList();
			var r = new SBXMLSec.TElXMLReference();
			r.URI = "#body";
			library.Add(r);
			var glue = new sbx200gd();
			sbx200ky.a(library, glue, true);
			Assert.Single(glue);
			Assert.Equal("#body", glue[0].GetURI());
			r.URI = "#changed";
			Assert.Equal("#body", glue[0].GetURI());
			Assert.ThrowsAny<Exception>(() => glue.c(new sbx200ge()));

			// key-wrap names both ways; prefix "#default" is no prefix
			Assert.Equal("AES256", sbx200ky.k(SBXMLSec.__Global.xwmAES256));
			Assert.Equal(SBXMLSec.__Global.xwmCamellia192, sbx200ky.f("camellia192"));
			Assert.Equal("", sbx200ky.a("#default"));
			Assert.Equal("ds", sbx200ky.a("ds"));
		}

		[Fact]
		public void XmlReferenceResolvedForEachSignKeepsOneItemPerXPathFilter2Expression()
		{
			var reference = new global::SecureBlackbox.sbx200i7();
			reference.SetUseXPathFilter2Transform(true);
			reference.SetXPathFilter2Expressions("//a,//b");
			reference.SetXPathFilter2Filters("intersect,subtract");
			// each sign resolves the reference list again
			reference.a(new sbx200ge());
			reference.a(new sbx200ge());
			Assert.Equal("//a,//b", reference.GetXPathFilter2Expressions());
		}
	

		[Fact]
		public void PgpSignatureGlueTakesTheLibrarySignature()
		{
			var library = new SBPGPKeys.TElPGPSignature();
			library.CertificationType = 2;
			var glue = new nsoftware.SecureBlackbox.GlueObjects.PGPSignature();
			glue.Assign(library);
			Assert.Equal(2, glue.CertificationType);

			Assert.ThrowsAny<Exception>(() => new sbx200er().c(new sbx200gd()));
		}
	}
}
