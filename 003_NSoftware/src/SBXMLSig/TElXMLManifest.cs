using SBSHA1;
using SBSHA2;
using SBProviderInterface;
using SBXMLDefs;
using SBXMLSec;
using SBXMLEnc;
using SBHMAC;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;
using SBConstants;

namespace SBXMLSig
{
    /// <summary>
    /// Represents the XML Electronic Signature Manifest element.
    /// </summary>
    public class TElXMLManifest : SBXMLSec.TElXMLReferenceList
    {
        protected internal SBXMLCore.TElXMLDOMElement FXMLElement;
        protected internal string FID;

        /// <summary>
        /// Creates an empty instance of TElXMLManifest.
        /// </summary>
        public TElXMLManifest()
            : base()
        {
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FXMLElement = null;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FID);
            // The element belongs to the DOM, so it is only dropped here and not freed.
            FXMLElement = null;
            base.Destroy();
        }

        /// <summary>
        /// Clears the class data.
        /// </summary>
        public override void Clear()
        {
            // The base class frees the references before the manifest-specific fields are reset.
            base.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FXMLElement = null;
        }

        /// <summary>
        /// Determines whether the class is empty.
        /// </summary>
        /// <returns>True if the class is empty, otherwise - false.</returns>
        public bool IsEmpty()
        {
            // Count <= 0 together with a missing Id means nothing would be written apart from a
            // bare Manifest element.
            bool Result = string.IsNullOrEmpty(FID) && (Count <= 0);
			return Result;
        }

        /// <summary>
        /// Loads the class from the specified XML data.
        /// </summary>
        /// <param name="Element">An XML element representing this object.</param>
        public void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            // Clear runs first, so a failed load leaves an empty manifest.
            Clear();

            if (Element == null)
                throw new EElXMLSecurityError(725006, ("No XML element available."));

            // As in Properties loading, a "ds" prefix alone is enough even when the namespace URI
            // differs.
            if ((Element.LocalName != "Manifest")
                    || ((Element.NamespaceURI != @"http://www.w3.org/2000/09/xmldsig#") && (Element.Prefix != "ds")))
                throw new EElXMLSecurityError(725009,
                    ("Invalid XML element: expected {0}:{1} element"), (@"ds"), ("Manifest"));

            FXMLElement = Element;
            FID = Element.GetAttribute("Id");

            // Children that are not ds:Reference elements are skipped silently rather than
            // rejected, unlike in Properties loading.
            for (SBXMLCore.TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
            {
                if ((Node.NodeType == ((int)SBXMLCore.TElXMLNodeType.ntElement)) && (Node.LocalName == "Reference") &&
                        ((Node.NamespaceURI == @"http://www.w3.org/2000/09/xmldsig#")
                        || (Node.Prefix == "ds")))
                {
                    SBXMLSec.TElXMLReference Reference = new SBXMLSec.TElXMLReference();
                    // The reference is added before it is loaded, so if loading it throws, the
                    // list still owns it and frees it on Clear or Destroy.
                    Add(Reference);
                    Reference.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
                }
            }
        }

        /// <summary>
        /// Saves the data to the specified XML Document.
        /// </summary>
        /// <param name="Document">XML DOM Document.</param>
        public SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter = null)
        {
            // Document is checked first because it is used immediately to create the Manifest
            // element.
            if (Document == null)
                throw new EElXMLSecurityError(725002, ("No XML document available."));

            var Result = Document.CreateElementNS(@"http://www.w3.org/2000/09/xmldsig#", @"Manifest");
            FXMLElement = Result;
            if (FID?.Length > 0)
                Result.SetAttribute("Id", FID);

            for (int i = 0; i <= Count - 1; i++)
            {
                // Each reference is serialized into Document through the formatter, in list order.
                SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, this[i] as SBXMLSec.TElXMLReference, Document);
            }

            return Result;
        }

        /// <summary>
        /// Specifies an XML element corresponding to the manifest.
        /// </summary>
        public SBXMLCore.TElXMLDOMElement XMLElement
        {
            get { return FXMLElement; }
            set { FXMLElement = value; }
        }

        /// <summary>
        /// Determines the Manifest ID attribute value.
        /// </summary>
        public string ID
        {
            get { return FID; }
            set { FID = value; }
        }
    }

}
