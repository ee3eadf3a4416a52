using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// XML components and SOAP signing: the glue's XML formatting object and the XML components over their cores;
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

		[Fact]
		public void SoapVerifierRefusesVerifyWithoutLicence()
		{
			using var verifier = new Soapverifier();
			verifier.InputBytes = System.Text.Encoding.UTF8.GetBytes(SoapEnvelope);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.AddValidationDataRefs());
		}

		[Fact]
		public void SoapVerifierCoreChecksOutputInputAndSignatureBeforeUpdating()
		{
			var core = new sbx200gj(null, null);
			// output file and stream at once, then no input
			core.d("out.xml");
			core.a(new System.IO.MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.a(12, "http://127.0.0.1:1/tsa")).a());
			core.a((System.IO.Stream)null);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.cg()).a());
			// a message without signatures: nothing at SignatureIndex to update
			core.a(System.Text.Encoding.UTF8.GetBytes(SoapEnvelope));
			Assert.Equal("Failed to load signature data", Assert.Throws<sbx200n>(() => core.ch()).Message);
			core.cj();
		}

		[Fact]
		public void XadesVerifierCoreChecksOutputAndInputBeforeUpdating()
		{
			var core = new sbx200hd(null, null);
			core.d("out.xml");
			core.a(new System.IO.MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.a(12, "http://127.0.0.1:1/tsa")).a());
			core.a((System.IO.Stream)null);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ch()).a());
			core.cj();
		}

		[Fact]
		public void XmlEncryptorKeepsItsSettingsInTheCoreAndRefusesEncryptWithoutLicence()
		{
			using var encryptor = new Xmlencryptor();
			// the wrapper's defaults went through the core's names (algorithm names to codes and back)
			Assert.Equal("AES256", encryptor.EncryptionMethod);
			Assert.Equal("Camellia256", encryptor.KeyWrapMethod);
			encryptor.EncryptionMethod = "3DES";
			encryptor.KeyWrapMethod = "AES128";
			encryptor.XMLNode = "/root";
			encryptor.UseGCM = true;
			encryptor.EncryptKey = true;
			Assert.Equal("3DES", encryptor.EncryptionMethod);
			Assert.Equal("AES128", encryptor.KeyWrapMethod);
			Assert.Equal("/root", encryptor.XMLNode);
			Assert.True(encryptor.UseGCM);
			Assert.True(encryptor.EncryptKey);
			encryptor.InputBytes = System.Text.Encoding.UTF8.GetBytes("<root><a>1</a></root>");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => encryptor.Encrypt());
		}

		[Fact]
		public void SoapDoubleParameterUsesADotWhateverTheCulture()
		{
			var saved = System.Globalization.CultureInfo.CurrentCulture;
			var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			System.Globalization.CultureInfo.CurrentCulture = comma;
			try
			{
				var p = new SBXMLSOAPClient.TElXMLSOAPDoubleParameter();
				p.Value = 1.5;
				Assert.Equal("1.5", p.StringValue);
				p.StringValue = "2.25";
				Assert.Equal(2.25, p.Value);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = saved;
			}
		}

		[Fact]
		public void SoapCompoundParameterFillsEachSlotOnceAndClearsAfterDelete()
		{
			var list = new SBXMLSOAPClient.TElXMLSOAPCompoundParameter();
			list.AddString("item", "", "");
			list.AddString("item", "", "");
			list.LoadFromXML(ParseXml("<list><item>a</item><item>b</item></list>"));
			Assert.Equal(2, list.Count);
			Assert.Equal("b", ((SBXMLSOAPClient.TElXMLSOAPStringParameter)list[1]).StringValue);
			list.Delete(1);
			list.Clear();
			Assert.Equal(1, list.Count);
		}

		[Fact]
		public void Soap12FaultReadsTheDetailText()
		{
			const string ns = "http://www.w3.org/2003/05/soap-envelope";
			var fault = new SBXMLSOAPClient.TElXMLSOAPFault(2, ns);
			fault.LoadFromXML(ParseXml("<env:Fault xmlns:env=\"" + ns + "\"><env:Code><env:Value>env:Sender</env:Value></env:Code>" +
				"<env:Reason><env:Text xml:lang=\"en\">Bad request</env:Text></env:Reason><env:Detail>Amount is missing</env:Detail></env:Fault>"));
			Assert.Equal("env:Sender", fault.FaultCode);
			Assert.Equal("Bad request", fault.FaultString);
			Assert.Equal("Amount is missing", fault.Detail);
		}

		static SBXMLCore.TElXMLDOMElement ParseXml(string xml)
		{
			var doc = new SBXMLCore.TElXMLDOMDocument();
			doc.LoadFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
			return doc.DocumentElement;
		}

		const string SoapEnvelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Header/><soap:Body><m:Ping xmlns:m=\"urn:test\">1</m:Ping></soap:Body></soap:Envelope>";
	}
}
