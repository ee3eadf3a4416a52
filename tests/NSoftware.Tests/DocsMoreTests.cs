using System;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// Charset conversion (table charsets decoded and encoded through the converter), an XPath
    /// primary expression of blanks, SAML metadata descriptors written and read back, and OTP
    /// users saved and loaded.
    /// </summary>
    public class DocsMoreTests
    {
        private static string Decode(string charset, byte[] data)
        {
            var conv = new SBMIME.TElConverter(charset, "utf-16");
            string d = null;
            Assert.True(conv.Convert(data, ref d, 0));
            return d;
        }

        [Fact]
        public void TableCharsetsDecodeAndEncodeThroughTheConverter()
        {
            // Latin-1: every byte is its own code point.
            Assert.Equal("A\u00e9\u00ff", Decode("iso-8859-1", new byte[] { 0x41, 0xE9, 0xFF }));
            Assert.Equal("J\u00f6rg", Decode("utf-8", Encoding.UTF8.GetBytes("J\u00f6rg")));

            var enc = new SBChSConv.TPlConverter("utf-8", "latin1");
            enc.Convert(Encoding.UTF8.GetBytes("M\u00fcller"), out byte[] latin, 0);
            Assert.Equal(new byte[] { 0x4D, 0xFC, 0x6C, 0x6C, 0x65, 0x72 }, latin);

            // US-ASCII has no mapping above 127: such a byte decodes to the default char, not to itself.
            string ascii = Decode("us-ascii", new byte[] { 0x41, 0xE9 });
            Assert.StartsWith("A", ascii);
            Assert.DoesNotContain("\u00e9", ascii);
        }

        [Fact]
        public void XPathPrimaryExpressionOfOnlyBlanksIsNoExpression()
        {
            // Loading a document sets up the XML character tables the parser relies on.
            new SBXMLCore.TElXMLDOMDocument().LoadFromStream(new System.IO.MemoryStream(Encoding.ASCII.GetBytes("<r/>")));
            Assert.Null(SBXMLPath.TElPrimaryExprNode.CreateNode(" \t ", new SBXMLPath.TElXPath()));
        }

        [Fact]
        public void AffiliationDescriptorValidUntilReadsBackAsTheSameDate()
        {
            var aff = new SBXMLSAMLMetadata.TElSAMLAffiliationDescriptorElement();
            aff.AffiliationOwnerID = "https://owner.test";
            aff.AffiliateMembers.Add("https://member.test");
            aff.ValidUntil = new DateTime(2030, 1, 2, 3, 4, 5);
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.AppendChild(aff.SaveToXML(doc));
            Assert.Equal("2030-01-02T03:04:05Z", doc.DocumentElement.GetAttribute("validUntil"));

            var back = new SBXMLSAMLMetadata.TElSAMLAffiliationDescriptorElement();
            back.LoadFromXML(doc.DocumentElement);
            Assert.Equal(aff.ValidUntil, back.ValidUntil);
        }

        private static SBXMLCore.TElXMLDOMElement SaveAlone(SBXMLSAMLCore.TElSAMLElement e)
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.AppendChild(e.SaveToXML(doc));
            return doc.DocumentElement;
        }

        private static T Endpoint<T>(string location) where T : SBXMLSAMLMetadata.TElSAMLEndpointType, new()
        {
            var e = new T();
            e.Binding = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
            e.Location = location;
            return e;
        }

        [Fact]
        public void MetadataDescriptorsWriteTheirServicesInSchemaOrderUnderTheirOwnNames()
        {
            // IDPSSODescriptorType: SingleSignOnService, NameIDMappingService, AssertionIDRequestService.
            var idp = new SBXMLSAMLMetadata.TElSAMLIDPSSODescriptorElement();
            idp.ProtocolSupportEnumeration.Add("urn:oasis:names:tc:SAML:2.0:protocol");
            idp.SingleSignOnServices.Add(Endpoint<SBXMLSAMLMetadata.TElSAMLSingleSignOnServiceElement>("https://idp.test/sso"));
            idp.AssertionIDRequestServices.Add(Endpoint<SBXMLSAMLMetadata.TElSAMLAssertionIDRequestServiceElement>("https://idp.test/aid"));
            idp.NameIDMappingServices.Add(Endpoint<SBXMLSAMLMetadata.TElSAMLNameIDMappingServiceElement>("https://idp.test/map"));
            var names = new System.Collections.Generic.List<string>();
            for (var n = SaveAlone(idp).FirstChild; n != null; n = n.NextSibling)
                names.Add(n.LocalName);
            Assert.Equal(new[] { "SingleSignOnService", "NameIDMappingService", "AssertionIDRequestService" }, names);

            var pdp = new SBXMLSAMLMetadata.TElSAMLPDPDescriptorElement();
            pdp.ProtocolSupportEnumeration.Add("urn:oasis:names:tc:SAML:2.0:protocol");
            pdp.AuthzServices.Add(Endpoint<SBXMLSAMLMetadata.TElSAMLAuthzServiceElement>("https://pdp.test/authz"));
            var saved = SaveAlone(pdp);
            Assert.Equal("AuthzService", saved.FirstChild.LocalName);
            var back = new SBXMLSAMLMetadata.TElSAMLPDPDescriptorElement();
            back.LoadFromXML(saved);
            Assert.Equal("https://pdp.test/authz", ((SBXMLSAMLMetadata.TElSAMLEndpointType)back.AuthzServices[0]).Location);
        }

        [Fact]
        public void OtpUserKeySecretReadsBackByteForByte()
        {
            // A 20-byte secret holding a carriage return and a zero byte, as a random key may.
            var key = new byte[20];
            for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 13);
            var hotp = new SBOTPServer.TElHOTPUser { UserID = "alice", KeySecret = key, PasswordLen = 6 };
            var totp = new SBOTPServer.TElTOTPUser { UserID = "bob", KeySecret = key, PasswordLen = 8 };
            foreach (var (user, back) in new (SBOTPServer.TElOTPUser, SBOTPServer.TElOTPUser)[] { (hotp, new SBOTPServer.TElHOTPUser()), (totp, new SBOTPServer.TElTOTPUser()) })
            {
                var ms = new System.IO.MemoryStream();
                user.SaveToStream(ms);
                ms.Position = 0;
                back.LoadFromStream(ms);
                Assert.Equal(key, back.KeySecret);
                Assert.Equal(user.PasswordLen, back.PasswordLen);
            }

            // A file written before, with the secret as raw text, still loads.
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><USER Type=\"HOTPUser\"><UserID>alice</UserID><KeySecret>12345678901234567890</KeySecret><PasswordLen>6</PasswordLen><Counter>3</Counter></USER>";
            var old = new SBOTPServer.TElHOTPUser();
            old.LoadFromStream(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xml)));
            Assert.Equal(Encoding.ASCII.GetBytes("12345678901234567890"), old.KeySecret);
        }
    }
}
