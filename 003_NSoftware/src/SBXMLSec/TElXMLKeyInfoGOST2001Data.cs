/*
 * Converts a public key between a ds:KeyValue element holding a cpxmlsec:GOSTKeyValue child and a
 * TElGOST2001KeyMaterial object plus cached fields. LoadFromXML reads the required PublicKey bytes
 * and optional parameter-set strings, loads the bytes into the key material, and sets each
 * parameter set present after URNStrToOID conversion. Update goes the other way: it copies the key
 * bytes from the key material's Q and writes "urn:oid:" strings only when the parameter sets
 * differ from one default combination. SaveToXML then emits only the cached fields, so Update must
 * run after the key material changes. The nested MetaClass creates instances through either
 * constructor.
 */
using System;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBXMLDefs;
using SBXMLCore;
using SBCryptoProv;
namespace SBXMLSec
{
    public class TElXMLKeyInfoGOST2001Data : TElXMLKeyInfoAsymmetricData
    {
        /// <summary>
        /// DOM node-type codes (element 1, text 3, comment 8) used in both parsing loops: text and
        /// comment nodes are skipped and all other unmatched nodes are rejected.
        /// </summary>
        private const int XmlElementNode = 1;
        private const int XmlTextNode = 3;
        private const int XmlCommentNode = 8;
        /// <summary>
        /// Created in each constructor and freed in Destroy; LoadFromXML writes into it and Update
        /// reads from it.
        /// </summary>
        protected internal TElGOST2001KeyMaterial FGOST2001KeyMaterial;
        /// <summary>
        /// Public key bytes plus three parameter-set strings. The strings hold trimmed text read
        /// from XML or "urn:oid:" values built by Update; an empty string means the element is left
        /// out when saving.
        /// </summary>
        protected internal byte[] FPublicKey;
        protected internal string FPublicKeyParamSet;
        protected internal string FDigestParamSet;
        protected internal string FEncryptionParamSet;
        /// <summary>
        /// All cached fields are reset before any check, so a failed load leaves nothing from a
        /// previous key apart from values decoded before the error.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMNode Element)
        {
            TElXMLDOMElement xmlGOSTKeyValue1;
            TElXMLDOMNode el, el2;
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
            FPublicKeyParamSet = SBXMLDefs.__Global.EmptyXMLString;
            FDigestParamSet = SBXMLDefs.__Global.EmptyXMLString;
            FEncryptionParamSet = SBXMLDefs.__Global.EmptyXMLString;
            if (Element == null)
            {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // As in the signature namespace generally, either the xmldsig namespace or a "ds"
            // prefix is enough to accept the KeyValue element.
            if ((Element as TElXMLDOMElement) == null || Element.LocalName != "KeyValue" || (Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds"))
            {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
            }
            // The GOSTKeyValue child is looked up by local name together with the cpxmlsec
            // namespace and prefix; if none is found, 725010 is thrown.
            xmlGOSTKeyValue1 = SBXMLUtils.__Global.FindChildElement(Element as TElXMLDOMElement, "GOSTKeyValue", "urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec");
            if (xmlGOSTKeyValue1 == null)
            {
                throw new EElXMLError(725010, "XML element '{0}' not found.", "GOSTKeyValue");
            }
        
            el = xmlGOSTKeyValue1.FirstChild;
            while (el != null)
            {
                // Unlike the outer KeyValue check, children are matched by namespace alone; an
                // element with prefix cpxmlsec but another namespace falls to the else branch and
                // throws 725008.
                if (el.NodeType == XmlElementNode && (el.NamespaceURI == "urn:ietf:params:xml:ns:cpxmlsec"))
                {
                    if (el.LocalName == "PublicKey")
                    {
                        // A repeated PublicKey element replaces the earlier bytes (last one wins).
                        FPublicKey = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el as TElXMLDOMElement));
                    }
                    else
                    {
                        // The parameter children are walked with the same rules as the outer loop:
                        // any order, last duplicate wins, unknown names throw 725012, and text and
                        // comment nodes are skipped.
                        if (el.LocalName == "PublicKeyParameters")
                        {
                            el2 = el.FirstChild;
                            while (el2 != null)
                            {
                                if (el2.NodeType == XmlElementNode && (el2.NamespaceURI == "urn:ietf:params:xml:ns:cpxmlsec"))
                                {
                                    if (el2.LocalName == "publicKeyParamSet")
                                    {
                                        // Surrounding whitespace is trimmed so that indented text
                                        // still converts cleanly in URNStrToOID.
                                        FPublicKeyParamSet = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el2 as TElXMLDOMElement));
                                    }
                                    else
                                    {
                                        if (el2.LocalName == "digestParamSet")
                                        {
                                            FDigestParamSet = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el2 as TElXMLDOMElement));
                                        }
                                        else
                                        {
                                            if (el2.LocalName == "encryptionParamSet")
                                            {
                                                FEncryptionParamSet = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el2 as TElXMLDOMElement));
                                            }
                                            else
                                            {
                                                throw new EElXMLError(725012, "Unexpected XML element: {0}", el2.NodeName);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (el2.NodeType != XmlTextNode && el2.NodeType != XmlCommentNode)
                                    {
                                        throw new EElXMLError(725008, "Invalid XML node.");
                                    }
                                }
                                el2 = el2.NextSibling;
                            }     
                        }
                        else
                        {
                            throw new EElXMLError(725012, "Unexpected XML element: {0}", el.NodeName);
                        }
                    }
                }
                else
                {
                    // Whitespace text and comments between the GOSTKeyValue children are allowed;
                    // every other node kind throws.
                    if (el.NodeType != XmlTextNode && el.NodeType != XmlCommentNode)
                    {
                        throw new EElXMLError(725008, "Invalid XML node.");
                    }
                }
                el = el.NextSibling;
            }     
            // PublicKey is mandatory; it must be present and decode to at least one byte.
            if (((FPublicKey != null) ? FPublicKey.Length : 0) <= 0)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            // The key bytes are loaded first, and then only the parameter sets that were present
            // are applied; an absent one leaves the key material's current value unchanged.
            FGOST2001KeyMaterial.LoadPublic(FPublicKey, 0, ((FPublicKey != null) ? FPublicKey.Length : 0));
            if ((((FPublicKeyParamSet != null) ? FPublicKeyParamSet.Length : 0)) > 0)
            {
                FGOST2001KeyMaterial.ParamSet = __Global.URNStrToOID(FPublicKeyParamSet);
            }
            if ((((FDigestParamSet != null) ? FDigestParamSet.Length : 0)) > 0)
            {
                FGOST2001KeyMaterial.DigestParamSet = __Global.URNStrToOID(FDigestParamSet);
            }
            if ((((FEncryptionParamSet != null) ? FEncryptionParamSet.Length : 0)) > 0)
            {
                FGOST2001KeyMaterial.EncryptionParamSet = __Global.URNStrToOID(FEncryptionParamSet);
            }
        }
        /// <summary>
        /// Builds a new KeyValue tree from the cached fields only. PublicKey is always written,
        /// even when empty, and it is base64-encoded directly without a ToCryptoBinary step. The
        /// PublicKeyParameters wrapper appears only if at least one parameter-set string is
        /// non-empty, and each child only for a non-empty string.
        /// </summary>
        public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
        {
            TElXMLDOMNode result;
            TElXMLDOMElement xmlGOSTKeyValue, xmlGOSTPublicKeyParameters, xmlGOSTPublicKeyValue;
            if (Document == null)
            {
                throw new EElXMLError(725002, "No XML document available.");
            }
            result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "KeyValue");
            xmlGOSTKeyValue = Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:GOSTKeyValue");
            // The formatter is pushed for the outer KeyValue and again for PublicKeyParameters.
            // Each push has a matching Pop before its element is appended to its parent, so the
            // nesting stays balanced.
            TElXMLCustomFormatter.Push(Formatter, result as TElXMLDOMElement);
            xmlGOSTPublicKeyValue = Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:PublicKey");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlGOSTKeyValue, xmlGOSTPublicKeyValue, SBXMLUtils.__Global.ConvertToBase64String(FPublicKey), 1);
            if ((((FPublicKeyParamSet != null) ? FPublicKeyParamSet.Length : 0)) > 0 || (((FDigestParamSet != null) ? FDigestParamSet.Length : 0)) > 0 || (((FEncryptionParamSet != null) ? FEncryptionParamSet.Length : 0)) > 0)
            {
                xmlGOSTPublicKeyParameters = Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:PublicKeyParameters");
                TElXMLCustomFormatter.Push(Formatter, xmlGOSTPublicKeyParameters);
                if ((((FPublicKeyParamSet != null) ? FPublicKeyParamSet.Length : 0)) > 0)
                {
                    TElXMLDOMElement m = Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:publicKeyParamSet");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlGOSTPublicKeyParameters, m, FPublicKeyParamSet, 0);
                }
                if ((((FDigestParamSet != null) ? FDigestParamSet.Length : 0)) > 0)
                {
                    TElXMLDOMElement m = Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:digestParamSet");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlGOSTPublicKeyParameters, m, FDigestParamSet, 0);
                }
                if ((((FEncryptionParamSet != null) ? FEncryptionParamSet.Length : 0)) > 0)
                {
                    TElXMLDOMElement m = Document.CreateElementNS("urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec:encryptionParamSet");
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, xmlGOSTPublicKeyParameters, m, FEncryptionParamSet, 0);
                }
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, xmlGOSTKeyValue, xmlGOSTPublicKeyParameters);
            }
            TElXMLCustomFormatter.Pop(Formatter);
            TElXMLCustomFormatter.AppendElement(Formatter, result as TElXMLDOMElement, xmlGOSTKeyValue);
            return result;
        }
        /// <summary>
        /// Starts with fresh key material from the default constructor, an empty key array and
        /// empty parameter-set strings.
        /// </summary>
        public TElXMLKeyInfoGOST2001Data(bool OwnResources) : base(OwnResources)
        {
            FGOST2001KeyMaterial = new TElGOST2001KeyMaterial();
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
            FPublicKeyParamSet = SBXMLDefs.__Global.EmptyXMLString;
            FDigestParamSet = SBXMLDefs.__Global.EmptyXMLString;
            FEncryptionParamSet = SBXMLDefs.__Global.EmptyXMLString;
        }
        /// <summary>
        /// Same as the other constructor, but the key material is bound to the given provider
        /// manager and provider.
        /// </summary>
        public TElXMLKeyInfoGOST2001Data(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(AOwnResources, Manager, Prov)
        {
            FGOST2001KeyMaterial = new TElGOST2001KeyMaterial(Manager, Prov);
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
            FPublicKeyParamSet = SBXMLDefs.__Global.EmptyXMLString;
            FDigestParamSet = SBXMLDefs.__Global.EmptyXMLString;
            FEncryptionParamSet = SBXMLDefs.__Global.EmptyXMLString;
        }
        /// <summary>
        /// The key material goes through a local because FreeAndNil takes a ref object; the nulled
        /// value is copied back. The array and strings are released next, and base.Destroy runs
        /// last.
        /// </summary>
        public override void Destroy()
        {
            object tmpObject;
            tmpObject = FGOST2001KeyMaterial;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FGOST2001KeyMaterial = (TElGOST2001KeyMaterial)tmpObject;
            SBUtils.__Global.ReleaseArray(ref FPublicKey);
            SBUtils.__Global.ReleaseString(ref FPublicKeyParamSet);
            SBUtils.__Global.ReleaseString(ref FDigestParamSet);
            SBUtils.__Global.ReleaseString(ref FEncryptionParamSet);
            base.Destroy();
        }
        /// <summary>
        /// Copies the key material's Q bytes as the public key and rebuilds the three strings. When
        /// ParamSet, DigestParamSet and EncryptionParamSet all equal the CP_A / R3411 CP / 28147
        /// CP_A constants, every string stays empty and SaveToXML writes no PublicKeyParameters.
        /// </summary>
        public void Update()
        {
            try
            {
                FPublicKey = SBUtils.__Global.CloneArray(FGOST2001KeyMaterial.Q);
                FPublicKeyParamSet = SBXMLDefs.__Global.EmptyXMLString;
                FDigestParamSet = SBXMLDefs.__Global.EmptyXMLString;
                FEncryptionParamSet = SBXMLDefs.__Global.EmptyXMLString;
                // Example: if only ParamSet differs from its constant, publicKeyParamSet and
                // digestParamSet both get "urn:oid:" values, but encryptionParamSet stays empty
                // because it still matches CP_A.
                if (!(SBUtils.__Global.CompareContent(FGOST2001KeyMaterial.ParamSet, SBConstants.__Global.SB_OID_EC_GOST_CP_A) && SBUtils.__Global.CompareContent(FGOST2001KeyMaterial.DigestParamSet, SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP) && SBUtils.__Global.CompareContent(FGOST2001KeyMaterial.EncryptionParamSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A)))
                {
                    FPublicKeyParamSet = "urn:oid:" + SBStrUtils.__Global.OIDToStr(FGOST2001KeyMaterial.ParamSet);
                    FDigestParamSet = "urn:oid:" + SBStrUtils.__Global.OIDToStr(FGOST2001KeyMaterial.DigestParamSet);
                    if (!SBUtils.__Global.CompareContent(FGOST2001KeyMaterial.EncryptionParamSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A))
                    {
                        FEncryptionParamSet = "urn:oid:" + SBStrUtils.__Global.OIDToStr(FGOST2001KeyMaterial.EncryptionParamSet);
                    }
                }
            }
            catch (Exception)
            {
                SBUtils.__Global.SetLength(ref FPublicKey, 0);
                FPublicKeyParamSet = SBXMLDefs.__Global.EmptyXMLString;
                FDigestParamSet = SBXMLDefs.__Global.EmptyXMLString;
                FEncryptionParamSet = SBXMLDefs.__Global.EmptyXMLString;
                throw;
            }
        }
        /// <summary>
        /// The getters return the stored references directly; the byte array is not copied, so
        /// changing it alters this object's key bytes.
        /// </summary>
        public TElGOST2001KeyMaterial GOST2001KeyMaterial { get { return FGOST2001KeyMaterial; } }
        public byte[] PublicKey { get { return FPublicKey; } }
        public string PublicKeyParamSet { get { return FPublicKeyParamSet; } }
        public string DigestParamSet { get { return FDigestParamSet; } }
        public string EncryptionParamSet { get { return FEncryptionParamSet; } }
        /// <summary>
        /// Always returns the single shared MetaClass instance for this type.
        /// </summary>
        public override TElXMLKeyInfoData.MetaClass GetMetaClass()
        {
            return TElXMLKeyInfoGOST2001Data.MetaClass.Instance;
        }
        new public class MetaClass : TElXMLKeyInfoAsymmetricData.MetaClass
        {
            public static readonly MetaClass Instance = new TElXMLKeyInfoGOST2001Data.MetaClass();
            protected MetaClass() : base()
            {}
            public override Type ActualType()
            { return typeof(TElXMLKeyInfoGOST2001Data); }
            public override object @new(bool OwnResources)
            { return new TElXMLKeyInfoGOST2001Data(OwnResources); }
            public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
            { return new TElXMLKeyInfoGOST2001Data(AOwnResources, Manager, Prov); }
        }    
    }
}
