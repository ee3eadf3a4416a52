using System;
using System.IO;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// The XML component layer (SBXMLTools / SBXMLEX): the key-info list read from a KeyInfo the
    /// library parsed, the typed lists' copy rule (items copied by their class, a list of another class
    /// refused), and the licence gate of the XML decryptor component; the PDF decryptor component's input check and licence gate.
    /// </summary>
    public class DocsXmlComponentTests
    {
        private const string DsNs = "http://www.w3.org/2000/09/xmldsig#";

        [Fact]
        public void KeyInfoListTakesEachX509ReferenceInOrderAndCopiesThem()
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(
                "<ds:KeyInfo xmlns:ds=\"" + DsNs + "\"><ds:KeyName>k</ds:KeyName><ds:X509Data>"
                + "<ds:X509IssuerSerial><ds:X509IssuerName>CN=Issuer A</ds:X509IssuerName>"
                + "<ds:X509SerialNumber>258</ds:X509SerialNumber></ds:X509IssuerSerial>"
                + "<ds:X509SubjectName>CN=Subject B</ds:X509SubjectName>"
                + "<ds:X509SKI>AQIDBA==</ds:X509SKI></ds:X509Data></ds:KeyInfo>")));
            var keyInfo = new SBXMLSec.TElXMLKeyInfo();
            keyInfo.LoadFromXML(doc.DocumentElement);

            var list = new SBXMLTools.XMLKeyInfoList();
            list.AddObject(new SBXMLTools.XMLKeyInfoItem());
            list.LoadFromKeyInfo(keyInfo);
            Assert.Equal(3, list.Count);
            Assert.Contains("Issuer A", list[0].Issuer);
            Assert.Equal(new byte[] { 1, 2 }, list[0].SerialNumber);
            Assert.Contains("Subject B", list[1].SubjectRDN);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, list[2].SubjectKeyID);

            var copy = new SBXMLTools.XMLKeyInfoList();
            copy.Assign(list);
            Assert.Equal(3, copy.Count);
            Assert.NotSame(list[2], copy[2]);
            Assert.Equal(list[2].SubjectKeyID, copy[2].SubjectKeyID);
            Assert.ThrowsAny<Exception>(() => copy.Assign(new SBXMLTools.XMLNamespaces()));
            Assert.Equal(3, copy.Count);
        }

        [Fact]
        public void TypedReferenceListCopiesItsItemsAndRefusesANamespaceList()
        {
            var refs = new SBXMLEX.TElXMLReferenceList();
            refs.Add(new SBXMLEX.TElXMLReferenceData { ID = "Body-1", URI = "#Body-1" });
            refs.Add(new SBXMLEX.TElXMLReferenceData { ID = "ts", URI = "#ts" });
            var copy = new SBXMLEX.TElXMLReferenceList();
            copy.Assign(refs);
            Assert.Equal(1, copy.FindRef("TS"));
            Assert.Equal("#ts", copy[1].URI);
            Assert.NotSame(refs[1], copy[1]);
            Assert.Equal(-1, copy.FindRef("none"));
            Assert.ThrowsAny<Exception>(() => copy.Assign(new SBXMLEX.TElXMLNamespaceList()));
        }

        [Fact]
        public void XmlDecryptorComponentStopsAtTheLicenceCheck()
        {
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBXMLTools.XMLDecryptor(null, null));
        }

        [Fact]
        public void PdfDecryptorComponentChecksItsInputThenStopsAtTheLicenceCheck()
        {
            var decryptor = new SBDecryptor.TElPDFDecryptor(null, null);
            var noInput = Assert.ThrowsAny<nsoftware.SecureBlackbox.sbx200n>(() => decryptor.Decrypt());
            Assert.Equal(1048578, noInput.a());

            decryptor.InputBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj\n<< /Type /Catalog >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n");
            var gated = Assert.ThrowsAny<nsoftware.SecureBlackbox.sbx200n>(() => decryptor.Decrypt());
            Assert.IsType<SBBaseClasses.EElLicenseError>(gated.InnerException);
            Assert.Empty(decryptor.OutputBytes);
        }
    }
}
