using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// XML components and SOAP signing (sbg1l): the glue's XML formatting object and the XML components over their cores;
	// no licence key is set in these tests.
	public class ComponentXmlTests
	{
		[Fact]
		public void XmlFormattingSettingTextRoundTripsAndRefusesUnknownNames()
		{
			var f = new TSBXmlFormatting();
			Assert.Equal("none", f.a());
			f.a("auto");
			Assert.Equal("auto", f.a());
			// only values apart from the defaults are written back; commas separate like semicolons
			f.a("indent:2, indent-char:space; base64-max-length:5; starting-level:root");
			Assert.Equal("indent:2;indent-char:space;base64-max-length:10;starting-level:root", f.a());
			var g = new TSBXmlFormatting();
			g.a(f.a());
			Assert.Equal(f.a(), g.a());
			Assert.Equal(1048580, Assert.Throws<sbx200n>(() => g.a("width:80")).a());
			g.a("none");
			Assert.Equal("none", g.a());
		}

		[Fact]
		public void XmlFormattingIndentsUnderTheParentAndSplitsLongValues()
		{
			var doc = new SBXMLCore.TElXMLDOMDocument();
			var root = doc.CreateElement("root");
			doc.AppendChild(root);
			var parent = doc.CreateElement("parent");
			root.AppendChild(doc.CreateTextNode("\n\t"));
			root.AppendChild(parent);
			var f = new TSBXmlFormatting();
			f.a("base64-max-length:10");
			// "node" level: the whitespace before the parent, then one tab per level below it
			f.a(parent, (SBXMLCore.TElXMLDOMNode)null);
			Assert.Same(parent, f.ParentNode);
			Assert.Equal("\t\t\t", f.a(2));
			string value = new string('A', 25);
			f.a(ref value, (short)1, 2, "");
			Assert.Equal("\n\t\t\t" + new string('A', 10) + "\n\t\t\t" + new string('A', 10) + "\n\t\t\tAAAAA\n\t\t", value);
			// text of other node types stays as it is
			string other = new string('B', 25);
			f.a(ref other, (short)3, 2, "");
			Assert.Equal(new string('B', 25), other);
			// "auto" puts whitespace before the main element only when the caller asks; "no" never
			Assert.True(f.a(true));
			Assert.False(f.a(false));
			f.a("indent-before-main:no");
			Assert.False(f.a(true));
		}

		[Fact]
		public void XmlVerifierRefusesVerifyWithoutLicence()
		{
			using var verifier = new Xmlverifier();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
		}
			[Fact]
		public void SoapSignerRefusesSignAndTimestampWithoutLicence()
		{
			using var signer = new Soapsigner();
			signer.InputBytes = System.Text.Encoding.UTF8.GetBytes(SoapEnvelope);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Timestamp(12));
		}

		[Fact]
		public void SoapSignerCoreChecksInputAndSignatureIndexBeforeTimestamping()
		{
			var core = new sbx200gg(null, null);
			// no input at all
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.g(12)).a());
			// XAdES settings live in the XAdES settings object and answer through the core's names and its config
			core.b(4);
			core.c(3);
			core.a(true);
			Assert.Equal(4, core.f());
			Assert.Equal(3, core.g());
			Assert.True(core.e());
			// a message with no signature: the signature index points at nothing
			core.c(System.Text.Encoding.UTF8.GetBytes(SoapEnvelope));
			core.a(0);
			Assert.Equal("Failed to load signature data", Assert.Throws<sbx200n>(() => core.i(3)).Message);
			core.cj();
		}

		const string SoapEnvelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Header/><soap:Body><m:Ping xmlns:m=\"urn:test\">1</m:Ping></soap:Body></soap:Envelope>";
	}
}
