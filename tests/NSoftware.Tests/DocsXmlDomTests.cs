using System;
using System.IO;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// XML core: edit a parsed TElXMLDOMDocument in place and select nodes from it
    /// with XPath.
    /// </summary>
    public class DocsXmlDomTests
    {
        private static SBXMLCore.TElXMLDOMDocument Load(string xml)
        {
            var doc = new SBXMLCore.TElXMLDOMDocument();
            doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            return doc;
        }

        [Fact]
        public void TextEditsAndSelfReplacementKeepTheSurroundingContent()
        {
            var doc = Load("<r><i>abcdef</i></r>");
            var i = doc.DocumentElement.FirstChild;
            var text = (SBXMLCore.TElXMLDOMText)i.FirstChild;
            text.InsertData(2, "XY");
            Assert.Equal("abXYcdef", text.NodeValue);
            text.DeleteData(1, 2);
            Assert.Equal("aYcdef", text.NodeValue);

            Assert.Same(i, doc.DocumentElement.ReplaceChild(i, i));
            Assert.Equal("<r><i>aYcdef</i></r>", doc.DocumentElement.GetOuterXMLCanonical(SBXMLDefs.__Global.xcmCanon));
        }

        [Fact]
        public void XPathFiltersTakeEveryPredicateSlashStepAndElementText()
        {
            var r = Load("<r><i k=\"1\">a</i><i>2</i><i k=\"1\">3</i><i k=\"1\">b</i></r>").DocumentElement;
            var second = r.SelectNodes("(i)[@k][2]");
            Assert.Equal(1, second.Count);
            Assert.Equal("3", second[0].FirstChild.NodeValue);
            Assert.Equal(4, r.SelectNodes("(i)/self::*").Count);
            var byText = r.SelectNodes("i[string(.) = 'b']");
            Assert.Equal(1, byText.Count);
            Assert.Equal("b", byText[0].FirstChild.NodeValue);
        }

        [Fact]
        public void EntitiesDefinedByEarlierOnesExpandWithinABoundedTotal()
        {
            var doc = Load("<!DOCTYPE r [<!ENTITY a \"xy\"><!ENTITY b \"&a;-&a;\">]><r>&b;</r>");
            Assert.Equal("xy-xy", doc.LookupEntityByRef("b"));

            // each level repeats the one before ten times; six levels put in more than ten million characters
            var dtd = new StringBuilder("<!DOCTYPE r [<!ENTITY e0 \"0123456789\">");
            for (int i = 1; i <= 6; i++)
                dtd.Append("<!ENTITY e" + i + " \"" + string.Concat(System.Linq.Enumerable.Repeat("&e" + (i - 1) + ";", 10)) + "\">");
            Assert.Throws<SBXMLCore.EXMLDOMSyntax>(() => Load(dtd + "]><r/>"));
        }
    }
}
