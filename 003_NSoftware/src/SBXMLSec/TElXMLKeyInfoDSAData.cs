/*
 * Converts a DSA public key between a ds:KeyValue/DSAKeyValue XML element and a set of component
 * byte arrays backed by a TElDSAKeyMaterial object. LoadFromXML clears the arrays and fills each
 * one from a matching base64 child. It requires Y, and it imports P, Q, G and Y into the key
 * material only when all four are present. SaveToXML writes the arrays, not the key material, back
 * out as child elements in a fixed order. After the key material changes, Update must run to
 * refresh the arrays before a save. The nested MetaClass creates instances through either
 * constructor without naming the type.
 */
using System;
using SBUtils;
using SBPublicKeyCrypto;
using SBXMLDefs;
using SBXMLCore;
using SBCryptoProv;
namespace SBXMLSec
{
    public class TElXMLKeyInfoDSAData : TElXMLKeyInfoAsymmetricData
    {
        /// <summary>
        /// DOM node-type codes (element 1, text 3, comment 8) used while walking the DSAKeyValue
        /// children: text and comment nodes are skipped and every other non-matching node is
        /// rejected.
        /// </summary>
        private const int XmlElementNode = 1;
        private const int XmlTextNode = 3;
        private const int XmlCommentNode = 8;
        /// <summary>
        /// Created in each constructor and freed in Destroy; LoadFromXML imports into it and Update
        /// copies from it, so the component arrays and this object only agree after one of those
        /// calls.
        /// </summary>
        protected internal TElDSAKeyMaterial FDSAKeyMaterial;
        /// <summary>
        /// Raw component bytes as decoded from or written to XML. Only P, Q, G and Y reach the key
        /// material; J, Seed and PgenCounter are just carried through to SaveToXML, and Update
        /// empties them.
        /// </summary>
        protected internal byte[] FSeed;
        protected internal byte[] FPgenCounter;
        protected internal byte[] FG;
        protected internal byte[] FY;
        protected internal byte[] FP;
        protected internal byte[] FQ;
        protected internal byte[] FJ;
        /// <summary>
        /// Every component array is emptied before validation, so values from an earlier load never
        /// mix with the new element; if parsing throws part-way, only the components decoded so far
        /// remain set.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMNode Element)
        {
            byte[] v = null;
            TElXMLDOMElement xmlDSAKeyValue;
            TElXMLDOMNode el;
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FJ, 0);
            SBUtils.__Global.SetLength(ref FSeed, 0);
            SBUtils.__Global.SetLength(ref FPgenCounter, 0);
            if (Element == null)
            {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // The namespace test passes when either the xmldsig namespace or a "ds" prefix
            // matches, so a KeyValue with prefix ds in some other namespace is still accepted.
            if ((Element as TElXMLDOMElement) == null || Element.LocalName != "KeyValue" || (Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds"))
            {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
            }
            // Only the DSAKeyValue child is used; a KeyValue without one fails with 725010 even if
            // it holds other content.
            xmlDSAKeyValue = __Global.FindChildElementSig(Element as TElXMLDOMElement, "DSAKeyValue");
            if (xmlDSAKeyValue == null)
            {
                throw new EElXMLError(725010, "XML element '{0}' not found.", "DSAKeyValue");
            }
            try
            {
                el = xmlDSAKeyValue.FirstChild;
                while (el != null)
                {
                    // Components may come in any order; a repeated name overwrites the earlier
                    // value (last one wins), and an unknown local name in the signature namespace
                    // throws 725012.
                    if (el.NodeType == XmlElementNode && (el.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#" || el.Prefix == "ds"))
                    {
                        v = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el as TElXMLDOMElement));
                        if (el.LocalName == "P")
                        {
                            FP = v;
                        }
                        else
                        {
                            if (el.LocalName == "Q")
                            {
                                FQ = v;
                            }
                            else
                            {
                                if (el.LocalName == "G")
                                {
                                    FG = v;
                                }
                                else
                                {
                                    if (el.LocalName == "Y")
                                    {
                                        FY = v;
                                    }
                                    else
                                    {
                                        if (el.LocalName == "J")
                                        {
                                            FJ = v;
                                        }
                                        else
                                        {
                                            if (el.LocalName == "Seed")
                                            {
                                                FSeed = v;
                                            }
                                            else
                                            {
                                                if (el.LocalName == "PgenCounter")
                                                {
                                                    FPgenCounter = v;
                                                }
                                                else
                                                {
                                                    throw new EElXMLError(725012, "Unexpected XML element: {0}", el.NodeName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An element outside the signature namespace also lands here, and since
                        // its type 1 is neither text nor comment it throws 725008, as does a
                        // processing instruction or any other node kind.
                        if (el.NodeType != XmlTextNode && el.NodeType != XmlCommentNode)
                        {
                            throw new EElXMLError(725008, "Invalid XML node.");
                        }
                    }
                    el = el.NextSibling;
                }     
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref v);
            }
            // Y is the only component that must be present and non-empty; a missing Y or one whose
            // text decodes to no bytes throws.
            if (((FY != null) ? FY.Length : 0) <= 0)
            {
                throw new EElXMLError(725009, "Invalid XML element: {0}:{1}", "ds", "Y");
            }
            // If P, Q or G is missing, the method returns without error: the decoded arrays stay
            // set, but the key material is not touched and keeps whatever it held before.
            if ((((FP != null) ? FP.Length : 0) <= 0) || (((FQ != null) ? FQ.Length : 0) <= 0) || (((FG != null) ? FG.Length : 0) <= 0))
            {
                return;
            }
            // Each array is passed whole, starting at offset 0 and using its full length.
            FDSAKeyMaterial.ImportPublicKey(FP, 0, ((FP != null) ? FP.Length : 0), FQ, 0, ((FQ != null) ? FQ.Length : 0), FG, 0, ((FG != null) ? FG.Length : 0), FY, 0, ((FY != null) ? FY.Length : 0));
        }
        /// <summary>
        /// Builds a new KeyValue tree from the component arrays only. Each array goes through
        /// ToCryptoBinary and then base64, and an element is written only when that text is
        /// non-empty, in the order P, Q, G, Y, J, Seed, PgenCounter.
        /// </summary>
        public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter =null)
        {
            TElXMLDOMNode result;
            string sP = null, sQ = null, sG = null, sY = null, sJ = null, sSeed = null, sPgenCounter = null;
            TElXMLDOMElement xmlDSAKeyValue, xmlCryptoBinary;
            if (Document == null)
            {
                throw new EElXMLError(725002, "No XML document available.");
            }
            try
            {
                sP = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FP));
                sQ = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FQ));
                sG = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FG));
                sY = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FY));
                sJ = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FJ));
                sSeed = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FSeed));
                sPgenCounter = SBXMLUtils.__Global.ConvertToBase64String(__Global.ToCryptoBinary(FPgenCounter));
                result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyValue");
                xmlDSAKeyValue = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DSAKeyValue");
                // The formatter is pushed with the outer KeyValue element while the DSAKeyValue
                // children are added, then popped before DSAKeyValue itself is appended; the
                // Push/Pop pair must stay balanced.
                TElXMLCustomFormatter.Push(Formatter, result as TElXMLDOMElement);
                if ((((sP != null) ? sP.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "P");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sP, 1);
                }
                if ((((sQ != null) ? sQ.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Q");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sQ, 1);
                }
                if ((((sG != null) ? sG.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "G");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sG, 1);
                }
                if ((((sY != null) ? sY.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Y");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sY, 1);
                }
                if ((((sJ != null) ? sJ.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "J");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sJ, 1);
                }
                if ((((sSeed != null) ? sSeed.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Seed");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sSeed, 1);
                }
                if ((((sPgenCounter != null) ? sPgenCounter.Length : 0)) > 0)
                {
                    xmlCryptoBinary = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "PgenCounter");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlDSAKeyValue, xmlCryptoBinary, sPgenCounter, 1);
                }
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, result as TElXMLDOMElement, xmlDSAKeyValue);
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref sP);
                SBUtils.__Global.ReleaseString(ref sQ);
                SBUtils.__Global.ReleaseString(ref sG);
                SBUtils.__Global.ReleaseString(ref sY);
                SBUtils.__Global.ReleaseString(ref sJ);
                SBUtils.__Global.ReleaseString(ref sSeed);
                SBUtils.__Global.ReleaseString(ref sPgenCounter);
            }
            return result;
        }
        /// <summary>
        /// Starts with fresh key material from the default constructor and every component array
        /// empty.
        /// </summary>
        public TElXMLKeyInfoDSAData(bool OwnResources) : base(OwnResources)
        {
            FDSAKeyMaterial = new TElDSAKeyMaterial();
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FJ, 0);
            SBUtils.__Global.SetLength(ref FSeed, 0);
            SBUtils.__Global.SetLength(ref FPgenCounter, 0);
        }
        /// <summary>
        /// Same as the other constructor, but the key material is bound to the given provider
        /// manager and provider.
        /// </summary>
        public TElXMLKeyInfoDSAData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(AOwnResources, Manager, Prov)
        {
            FDSAKeyMaterial = new TElDSAKeyMaterial(Manager, Prov);
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FJ, 0);
            SBUtils.__Global.SetLength(ref FSeed, 0);
            SBUtils.__Global.SetLength(ref FPgenCounter, 0);
        }
        /// <summary>
        /// FreeAndNil takes a ref object, so the key material goes through a local and the result
        /// (null after freeing) is copied back to the field. The arrays are released next, and
        /// base.Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            object tmpObject;
            tmpObject = FDSAKeyMaterial;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FDSAKeyMaterial = (TElDSAKeyMaterial)tmpObject;
            SBUtils.__Global.ReleaseArray(ref FP);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FG);
            SBUtils.__Global.ReleaseArray(ref FY);
            SBUtils.__Global.ReleaseArray(ref FJ);
            SBUtils.__Global.ReleaseArray(ref FSeed);
            SBUtils.__Global.ReleaseArray(ref FPgenCounter);
            base.Destroy();
        }
        /// <summary>
        /// J, Seed and PgenCounter are emptied first because the key material supplies no values
        /// for them, so a later SaveToXML omits those elements.
        /// </summary>
        public void Update()
        {
            SBUtils.__Global.SetLength(ref FJ, 0);
            SBUtils.__Global.SetLength(ref FSeed, 0);
            SBUtils.__Global.SetLength(ref FPgenCounter, 0);
            try
            {
                // CloneArray gives each field its own copy, so later changes to the key material
                // do not show through these arrays.
                FP = SBUtils.__Global.CloneArray(FDSAKeyMaterial.P);
                FQ = SBUtils.__Global.CloneArray(FDSAKeyMaterial.Q);
                FG = SBUtils.__Global.CloneArray(FDSAKeyMaterial.G);
                FY = SBUtils.__Global.CloneArray(FDSAKeyMaterial.Y);
            }
            catch (Exception)
            {
                SBUtils.__Global.SetLength(ref FP, 0);
                SBUtils.__Global.SetLength(ref FQ, 0);
                SBUtils.__Global.SetLength(ref FG, 0);
                SBUtils.__Global.SetLength(ref FY, 0);
                throw;
            }
        }
        /// <summary>
        /// Each getter returns the stored array itself, not a copy, so writing into the returned
        /// array changes this object's state.
        /// </summary>
        public TElDSAKeyMaterial DSAKeyMaterial { get { return FDSAKeyMaterial; } }
        public byte[] P { get { return FP; } }
        public byte[] Q { get { return FQ; } }
        public byte[] G { get { return FG; } }
        public byte[] Y { get { return FY; } }
        public byte[] J { get { return FJ; } }
        public byte[] Seed { get { return FSeed; } }
        public byte[] PgenCounter { get { return FPgenCounter; } }
        /// <summary>
        /// Always returns the single shared MetaClass instance for this type.
        /// </summary>
        public override TElXMLKeyInfoData.MetaClass GetMetaClass()
        {
            return TElXMLKeyInfoDSAData.MetaClass.Instance;
        }
        new public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
        {
            public static readonly MetaClass Instance = new TElXMLKeyInfoDSAData.MetaClass();
            protected MetaClass() : base()
            {}
            public override Type ActualType()
            { return typeof(TElXMLKeyInfoDSAData); }
            public override object @new(bool OwnResources)
            { return new TElXMLKeyInfoDSAData(OwnResources); }
            public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
            { return new TElXMLKeyInfoDSAData(AOwnResources, Manager, Prov); }
        }    
    }
}
