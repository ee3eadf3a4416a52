using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// XML signature layer: the enveloped reference digest (enveloped-signature and
    /// C14N transforms over a parsed document) and the licence gate of signing and verifying
    /// (XML signer/verifier, Office Open XML signature handler, ASiC container).
    /// </summary>
    public class DocsXmlSigTests
    {
        private const string DsNs = "http://www.w3.org/2000/09/xmldsig#";

        private static SBXMLCore.TElXMLDOMDocument Load(string xml)
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            return doc;
        }

        [Fact]
        public void EnvelopedReferenceDigestCoversTheDocumentWithoutItsOwnSignature()
        {
            // The reference is read from its own Signature, as the verifier reads it: the strict
            // enveloped transform drops that signature only; another signature stays digested.
            string other = "<ds:Signature xmlns:ds=\"" + DsNs + "\"><ds:SignatureValue>BB==</ds:SignatureValue></ds:Signature>";
            var doc = Load("<doc b=\"2\" a=\"1\"><item id=\"x\">text &amp; more</item><empty/>" + other
                + "<ds:Signature xmlns:ds=\"" + DsNs + "\"><ds:SignedInfo><ds:Reference URI=\"\"><ds:Transforms>"
                + "<ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/>"
                + "<ds:Transform Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/></ds:Transforms>"
                + "<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><ds:DigestValue></ds:DigestValue>"
                + "</ds:Reference></ds:SignedInfo><ds:SignatureValue>AA==</ds:SignatureValue></ds:Signature></doc>");
            var refElement = (SBXMLCore.TElXMLDOMElement)doc.DocumentElement.LastChild.FirstChild.FirstChild;
            var reference = new SBXMLSec.TElXMLReference();
            reference.LoadFromXML(refElement);
            Assert.Equal(SBXMLSec.__Global.xdmSHA256, reference.DigestMethod);
            reference.URINode = doc.DocumentElement;
            reference.UpdateDigestValue();

            string canonical = "<doc a=\"1\" b=\"2\"><item id=\"x\">text &amp; more</item><empty></empty>"
                + "<ds:Signature xmlns:ds=\"" + DsNs + "\"><ds:SignatureValue>BB==</ds:SignatureValue></ds:Signature></doc>";
            Assert.Equal(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)), reference.DigestValue);

            // Built by hand (no enclosing signature), the transform removes every signature
            // only outside strict mode.
            var loose = new SBXMLSec.TElXMLReference();
            loose.DigestMethod = SBXMLSec.__Global.xdmSHA256;
            loose.URINode = doc.DocumentElement;
            int i = loose.TransformChain.AddEnvelopedSignatureTransform();
            ((SBXMLTransform.TElXMLEnvelopedSignatureTransform)loose.TransformChain[i]).StrictMode = false;
            loose.TransformChain.AddCanonicalizationTransform(SBXMLDefs.__Global.xcmCanon);
            loose.UpdateDigestValue();
            Assert.Equal(SHA256.HashData(Encoding.UTF8.GetBytes(
                "<doc a=\"1\" b=\"2\"><item id=\"x\">text &amp; more</item><empty></empty></doc>")), loose.DigestValue);
        }

        [Fact]
        public void StreamReferenceDigestCoversOnlyTheCountedBytes()
        {
            // Without transforms the stream is hashed directly: offset 2 and count 3 take "cde".
            var reference = new SBXMLSec.TElXMLReference();
            reference.DigestMethod = SBXMLSec.__Global.xdmSHA256;
            reference.URIStream = new MemoryStream(Encoding.ASCII.GetBytes("abcdefgh"));
            reference.URIStreamOffset = 2;
            reference.URIStreamCount = 3;
            reference.UpdateDigestValue();
            Assert.Equal(SHA256.HashData(Encoding.ASCII.GetBytes("cde")), reference.DigestValue);
        }

        [Fact]
        public void PssParametersKeepTheirSaltLengthThroughSaveAndLoad()
        {
            // A salt as long as the SHA-512 digest is left out when written and read back as 64.
            var saved = new SBXMLSec.TElXMLRSAPSSParameters();
            saved.DigestMethod = SBXMLSec.__Global.xdmSHA512;
            saved.SaltLength = 64;
            var loaded = new SBXMLSec.TElXMLRSAPSSParameters();
            loaded.LoadFromXML(saved.SaveToXML(new SBXMLCore.TElXMLDOMDocument(), null));
            Assert.Equal(SBXMLSec.__Global.xdmSHA512, loaded.DigestMethod);
            Assert.Equal(64, loaded.SaltLength);
        }

        [Fact]
        public void XPointerReferenceGivesTheBareId()
        {
            Assert.Equal("obj1", SBXMLUtils.__Global.ExtractIdFromLocalURI("#xpointer(id(\"obj1\"))"));
            Assert.True(SBXMLUtils.__Global.ExtractIdFromLocalURI("#xpointer(id(\"obj1\"))", out string id));
            Assert.Equal("obj1", id);
        }

        [Fact]
        public void SigningAndVerifyingRefuseWithoutLicence()
        {
            var doc = Load("<doc><item>v</item></doc>");
            var signer = new SBXMLSig.TElXMLSigner();
            var reference = new SBXMLSec.TElXMLReference();
            reference.URINode = doc.DocumentElement;
            reference.TransformChain.AddEnvelopedSignatureTransform();
            signer.References.Add(reference);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.GenerateSignature());

            var signed = Load("<doc><item>v</item><ds:Signature xmlns:ds=\"" + DsNs + "\"><ds:SignedInfo>"
                + "<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>"
                + "<ds:SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\"/>"
                + "<ds:Reference URI=\"\"><ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/>"
                + "<ds:DigestValue>AA==</ds:DigestValue></ds:Reference></ds:SignedInfo>"
                + "<ds:SignatureValue>AA==</ds:SignatureValue></ds:Signature></doc>");
            var verifier = new SBXMLSig.TElXMLVerifier();
            verifier.Load((SBXMLCore.TElXMLDOMElement)signed.DocumentElement.LastChild);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.ValidateSignature());

            // Office document signatures sit behind their own package check.
            var office = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => office.Validate());

            // An ASiC container is a ZIP archive: making one stops at the archive's check.
            var asic = new SBASiCContainer.TElASiCContainer();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => asic.CreateContainer());
        }
    }
}
