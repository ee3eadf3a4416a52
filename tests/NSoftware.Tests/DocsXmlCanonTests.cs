using System;
using System.IO;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// XML core: parse a document with TElXMLDOMDocument and write it canonicalised
    /// (inclusive C14N 1.0 and exclusive C14N), the way XML signatures digest it.
    /// </summary>
    public class DocsXmlCanonTests
    {
        private static SBXMLCore.TElXMLDOMDocument Load(string xml)
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            return doc;
        }

        [Fact]
        public void InclusiveCanonicalFormSortsAttributesAndExpandsEmptyElements()
        {
            var doc = Load("<?xml version=\"1.0\"?>\n<doc xmlns:b=\"http://b\" xmlns:a=\"http://a\"><!-- note --><e1   /><e2 b:attr=\"2\" a:attr=\"1\" attr=\"0\"></e2><e3 name = \"elem3\" id='elem3' />&#x41;&gt;</doc>");
            string c14n = doc.DocumentElement.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmCanon);
            Assert.Equal("<doc xmlns:a=\"http://a\" xmlns:b=\"http://b\"><e1></e1><e2 attr=\"0\" a:attr=\"1\" b:attr=\"2\"></e2><e3 id=\"elem3\" name=\"elem3\"></e3>A&gt;</doc>", c14n);

            string withComments = doc.DocumentElement.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmCanonComment);
            Assert.Contains("<!-- note -->", withComments);
        }

        [Fact]
        public void ExclusiveCanonicalFormDropsUnusedNamespaces()
        {
            var doc = Load("<r xmlns:a=\"http://a\" xmlns:u=\"http://unused\"><a:x a:k=\"v\">t</a:x></r>");
            var x = (SBXMLCore.TElXMLDOMElement)doc.DocumentElement.FirstChild;
            Assert.Equal("<a:x xmlns:a=\"http://a\" xmlns:u=\"http://unused\" a:k=\"v\">t</a:x>", x.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmCanon));
            Assert.Equal("<a:x xmlns:a=\"http://a\" a:k=\"v\">t</a:x>", x.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmExclCanon));
        }

        [Fact]
        public void BuiltDocumentCanonicalisesWithoutParsing()
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            var root = doc.CreateElementNS("urn:r", "r:root");
            doc.AppendChild(root);
            root.SetAttribute("z", "1 < 2 & \"q\"");
            root.SetAttribute("a", "x");
            var child = doc.CreateElementNS("urn:r", "r:item");
            root.AppendChild(child);
            child.AppendChild(doc.CreateTextNode("a<b>&c\r"));
            root.AppendChild(doc.CreateComment(" c "));
            string c14n = root.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmCanon);
            Assert.Equal("<r:root xmlns:r=\"urn:r\" a=\"x\" z=\"1 &lt; 2 &amp; &quot;q&quot;\"><r:item>a&lt;b&gt;&amp;c&#xD;</r:item></r:root>", c14n);
            Assert.EndsWith("<!-- c --></r:root>", root.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmCanonComment));
        }
    }
}
