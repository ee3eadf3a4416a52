/*
 * Wraps a SOAP envelope DOM element together with its optional Header and Body, and wraps each
 * element child of the Body as a body entry. An envelope either loads an existing element through
 * LoadFromXML, which looks up Header and Body children in the envelope's own namespace, or is
 * built fresh as the root of an empty document, with CreateHeader and CreateBody adding the
 * children. The envelope owns its header and body wrappers and the body owns its entry wrappers:
 * Clear frees them, and Destroy calls Clear first. Each wrapper class has a MetaClass singleton
 * whose @new overloads call the matching constructor. __Global supplies the version constants, the
 * namespace lookup and helpers that read or set an element's Id attribute.
 */
using System;

using SBConstants;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBXMLCore;
using SBXMLSOAPCore;

namespace SBXMLSOAPCore
{
    /*
     * SOAP Envelope Class 
     * */
    public class TElXMLSOAPEnvelope : TElXMLSOAPElement
    {
        /// <summary>
        /// Null until loaded or created; Clear frees the wrapper and sets this back to null.
        /// </summary>
        private TElXMLSOAPHeader FHeader;
        private TElXMLSOAPBody FBody;



        /// <summary>
        /// The short constructor forms supply the element name Envelope; the Document overloads
        /// also make the new element the document root.
        /// </summary>
        public TElXMLSOAPEnvelope(short AVersion, string ANamespaceURI)
            : this(AVersion, ANamespaceURI, "Envelope")
        {
        }

        public TElXMLSOAPEnvelope(short AVersion, string ANamespaceURI, string AName)
            : base(AVersion, ANamespaceURI, AName)
        {
        }

        public TElXMLSOAPEnvelope(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
            : this(ParentElement, null, AVersion, ANamespaceURI, "Envelope")
        {
        }

        public TElXMLSOAPEnvelope(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
            : base(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName)
        {
        }

        public TElXMLSOAPEnvelope(TElXMLDOMDocument Document, short AVersion, string ANamespaceURI)
            : this(Document, AVersion, ANamespaceURI, "Envelope")
        {
        }

        /// <summary>
        /// Only an empty document is accepted: a null document, or one that already has a document
        /// element, throws; otherwise the new element, created in FNamespaceURI with FName, is
        /// appended as the root.
        /// </summary>
        public TElXMLSOAPEnvelope(TElXMLDOMDocument Document, short AVersion, string ANamespaceURI, string AName)
            : base(AVersion, ANamespaceURI, AName)
        {
            if (Document == null)
                throw new EElXMLSOAPError(725002, "No XML document available.");

            if (Document.DocumentElement != null)
                throw new EElXMLSOAPError(729099, __Global.SSOAPDocumentElementExists);

            FXMLElement = Document.CreateElementNS(FNamespaceURI, FName);
            Document.AppendChild(FXMLElement);
        }

        /// <summary>
        /// Clear runs first so the owned header and body wrappers are freed along with the
        /// envelope.
        /// </summary>
        public override void Destroy()
        {
            Clear();

            base.Destroy();
        }
       
        /// <summary>
        /// Frees the header and body wrappers and nulls both fields, so Header and Body report null
        /// afterwards.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            object o = FHeader;
            SBUtils.__Global.FreeAndNil(ref o);
            FHeader = (TElXMLSOAPHeader)o;

            o = FBody;
            SBUtils.__Global.FreeAndNil(ref o);
            FBody = (TElXMLSOAPBody)o;
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLDOMElement e;

            // The base call handles the envelope element itself; its children are then searched
            // only in the same namespace, so a Header in a different namespace is not picked up.
            base.LoadFromXML(Element);

            // load header
            e = SBXMLUtils.__Global.FindChildElement(Element, "Header", FNamespaceURI, "");
            // A missing Header leaves FHeader as it was; when one is found, the wrapper is built
            // detached and then bound to that element.
            if (e != null)
            {
                FHeader = new TElXMLSOAPHeader(FVersion, FNamespaceURI);
                FHeader.LoadFromXML(e);
            }

            // load body
            e = SBXMLUtils.__Global.FindChildElement(Element, "Body", FNamespaceURI, "");
            if (e != null)
            {
                FBody = new TElXMLSOAPBody(FVersion, FNamespaceURI);
                FBody.LoadFromXML(e);
            }
        }

        /// <summary>
        /// Throws if a header wrapper already exists. When a body exists, the new Header element is
        /// inserted before the Body element so Header comes first; otherwise it is appended to the
        /// envelope element.
        /// </summary>
        public void CreateHeader()
        {
            TElXMLSOAPEnvelope _this = this;

            if (FHeader != null)
                throw new EElXMLSOAPError(729101, __Global.SSOAPEnvelopeHeaderElementExists);

            if (_this.Body != null)
                FHeader = new TElXMLSOAPHeader(_this.XMLElement, _this.Body.XMLElement, _this.SOAPVersion, _this.NamespaceURI, "Header");
            else
                FHeader = new TElXMLSOAPHeader(_this.XMLElement, _this.SOAPVersion, _this.NamespaceURI);
        }

        /// <summary>
        /// Throws if a body wrapper already exists; otherwise the Body element is appended after
        /// any existing children, so calling CreateHeader and then CreateBody also puts Header
        /// before Body.
        /// </summary>
        public void CreateBody()
        {
            TElXMLSOAPEnvelope _this = this;

            if (FBody != null)
                throw new EElXMLSOAPError(729100, __Global.SSOAPEnvelopeBodyElementExists);

            FBody = new TElXMLSOAPBody(_this.XMLElement, _this.SOAPVersion, _this.NamespaceURI);
        }

        public TElXMLSOAPHeader Header
        {
            get
            {
                return FHeader;
            }
        }

        public TElXMLSOAPBody Body
        {
            get
            {
                return FBody;
            }
        }

        public override TElXMLSOAPElement.MetaClass GetMetaClass()
        {
            return TElXMLSOAPEnvelope.MetaClass.Instance;
        }

        /// <summary>
        /// Singleton factory for envelopes; the overrides let code that holds only a
        /// TElXMLSOAPElement.MetaClass build envelopes, while the extra overloads are reachable
        /// only through this type.
        /// </summary>
        public new class MetaClass : TElXMLSOAPElement.MetaClass
        {
            public static readonly new MetaClass Instance;

            protected MetaClass() { }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElXMLSOAPEnvelope);
            }

            public object @new(short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPEnvelope(AVersion, ANamespaceURI);
            }

            public override object @new(short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPEnvelope(AVersion, ANamespaceURI, AName);
            }

            public object @new(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPEnvelope(ParentElement, AVersion, ANamespaceURI);
            }

            public override object @new(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPEnvelope(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName);
            }

            public object @new(TElXMLDOMDocument Document, short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPEnvelope(Document, AVersion, ANamespaceURI);
            }

            public object @new(TElXMLDOMDocument Document, short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPEnvelope(Document, AVersion, ANamespaceURI, AName);
            }
        }
    }

    /*
     * TElXMLSOAPBody class impl.
     * */
    public class TElXMLSOAPBody : TElXMLSOAPElement
    {
        /// <summary>
        /// Owned wrappers for the body's element children in document order; ReloadEntries fills
        /// this list.
        /// </summary>
        private SBLists.ArrayList FEntries;

        /// <summary>
        /// Frees every entry and nulls its slot before emptying the list, so no freed wrapper stays
        /// reachable through it.
        /// </summary>
        private void ClearEntries()
        {
            for (int i = 0; i <= FEntries.Count - 1; i++)
            {
                ((TElXMLSOAPBodyEntry)FEntries[i]).Free();
                FEntries[i] = null;
            }
            FEntries.Clear();
        }

        /// <summary>
        /// Valid indexes run from 0 to EntryCount - 1; any other value, including any index on an
        /// empty body, throws with the index in the message.
        /// </summary>
        private TElXMLSOAPBodyEntry GetEntry(int Index)
        {
            TElXMLSOAPBodyEntry Result;
            if ((Index >= 0) && (Index < FEntries.Count))
                Result = (TElXMLSOAPBodyEntry) FEntries[Index];
		    else
                throw new EElXMLSOAPError(724995, "Index out of bounds ({0}).", Index);
            return Result;
        }

        private int GetEntryCount()
        {
            int Result = FEntries.Count;
            return Result;
        }

        public TElXMLSOAPBody(short AVersion, string ANamespaceURI)
            : this(AVersion, ANamespaceURI, "Body")
        {
        }

        public TElXMLSOAPBody(short AVersion, string ANamespaceURI, string AName)
            : base(AVersion, ANamespaceURI, AName)
        {
            FEntries = new SBLists.ArrayList();
        }

        public TElXMLSOAPBody(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
            : this(ParentElement, null, AVersion, ANamespaceURI, "Body")
        {
        }

        public TElXMLSOAPBody(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
            : base(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName)
        {
            FEntries = new SBLists.ArrayList();
        }

        /// <summary>
        /// Clear frees the entries before the list itself is freed and set to null.
        /// </summary>
        public override void Destroy()
        {
            Clear();

            object o = FEntries;
            SBUtils.__Global.FreeAndNil(ref o);
            FEntries = (SBLists.ArrayList)o;

            base.Destroy();
        }

        public override void Clear()
        {
            TElXMLSOAPBody _this = this;
            base.Clear();
            _this.ClearEntries();
        }

        /// <summary>
        /// Entries are cleared before the loaded check, so calling this on an unbound body leaves
        /// it with no entries and then throws.
        /// </summary>
        public void ReloadEntries()
        {
            TElXMLSOAPBody _this = this;

            _this.ClearEntries();
            if (FXMLElement == null)
                throw new EElXMLSOAPError(729102, __Global.SSOAPBodyElementNotLoaded);

            // Only element children become entries: a Body holding text, <a/>, a comment and <b/>
            // yields two entries, index 0 for a and index 1 for b.
            for (TElXMLDOMNode cn = FXMLElement.FirstChild; cn != null; cn = cn.NextSibling)
                if (cn.NodeType == SBXMLDefs.TXMLNodeType.ntElementNode)
                {
                    // Each entry gets the body's namespace, so its EncodingStyle attribute is read
                    // and written in that namespace.
                    TElXMLSOAPBodyEntry e = new TElXMLSOAPBodyEntry(FNamespaceURI);
                    try
                    {
                        e.LoadFromXML((TElXMLDOMElement)cn);
                        FEntries.Add(e);
                    }
                    catch
                    {
                        // On failure only the entry being built is freed; entries already added
                        // stay in the list, and the exception propagates.
                        object o = e;
                        SBUtils.__Global.FreeAndNil(ref o);
                        e = (TElXMLSOAPBodyEntry)o;
                        throw;
                    }
                }
        }

        /// <summary>
        /// Binding a body always rebuilds its entries from the new element.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLSOAPBody _this = this;

            base.LoadFromXML(Element);
            _this.ReloadEntries();
        }

        public int EntryCount
        {
            get
            {
                TElXMLSOAPBody _this = this;
                return _this.GetEntryCount();
            }
        }

        /// <summary>
        /// IndexerName makes the indexer appear as Entries to languages that use named indexed
        /// properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Entries")]
        public TElXMLSOAPBodyEntry this[int Index]
        {
            get
            {
                TElXMLSOAPBody _this = this;
                return _this.GetEntry(Index);
            }
        }

        public override TElXMLSOAPElement.MetaClass GetMetaClass()
        {
            return TElXMLSOAPBody.MetaClass.Instance;
        }

        /*
         * SOAP Body Meta Class Impl.
         * */

        public new class MetaClass : TElXMLSOAPElement.MetaClass
        {
            public static readonly new MetaClass Instance;

            protected MetaClass() { }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElXMLSOAPBody);
            }

            public object @new(short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPBody(AVersion, ANamespaceURI);
            }

            public override object @new(short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPBody(AVersion, ANamespaceURI, AName);
            }

            public object @new(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPBody(ParentElement, AVersion, ANamespaceURI);
            }

            public override object @new(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPBody(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName);
            }
        } // MetaClass
    }

    /// <summary>
    /// Light view of one body child: it holds a reference to the element and the SOAP namespace and
    /// reads and writes attributes directly on the DOM.
    /// </summary>
    public class TElXMLSOAPBodyEntry : TElXMLCustomElement
    {
        /// <summary>
        /// SOAP namespace used for the encodingStyle attribute, passed in by the owning body.
        /// </summary>
        private string FNamespaceURI;

        /// <summary>
        /// Throws unless LoadFromXML has bound an element.
        /// </summary>
        private string GetEncodingStyle()
        {
            if (FXMLElement == null)
                throw new EElXMLSOAPError(729104, __Global.SSOAPHeaderBlockNotLoaded);

            string Result = FXMLElement.GetAttributeNS(FNamespaceURI, "encodingStyle");
            return Result;
        }

        private void SetEncodingStyle(string Value)
        {
            if (FXMLElement == null)
                throw new EElXMLSOAPError(729104, __Global.SSOAPHeaderBlockNotLoaded);

            FXMLElement.SetAttributeNS(FNamespaceURI, "encodingStyle", Value);
        }

        public TElXMLSOAPBodyEntry(string ANamespaceURI)
            : base()
        {
            FNamespaceURI = ANamespaceURI;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FNamespaceURI);
            base.Destroy();
        }

        /// <summary>
        /// Clears first and then rejects a null element, so a failed load leaves the entry unbound.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            Clear();

            if (Element == null)
                throw new EElXMLSOAPError(725003, "No XML element available.");

            FXMLElement = Element;
        }
        
        /// <summary>
        /// Entries cannot be serialized on their own; this always throws.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            throw new EElXMLSOAPError(729093, __Global.SSOAPUnsupportedOperation);
        }

        public string EncodingStyle
        {
            get
            {
                TElXMLSOAPBodyEntry _this = this;
                return _this.GetEncodingStyle();
            }
            set
            {
                TElXMLSOAPBodyEntry _this = this;
                _this.SetEncodingStyle(value);
            }
        }

        public string NamespaceURI
        {
            get
            {
                return FNamespaceURI;
            }
        }

    } // TElXMLSOAPBodyEntry class impl

    /*
     * SOAP XML Utils
     * */
    public class __Global
    {
        // Supported protocol versions
        public const short SOAP_v1_1 = 1;
        public const short SOAP_v1_2 = 2;

        // Invalid operations
        public const string SSOAPUnsupportedOperation = "This operation is not supported";
        public const string SSOAPDocumentElementExists = "The XML document already contains a DocumentElement";
        public const string SSOAPEnvelopeBodyElementExists = "SOAP envelope already contain a Body element";
        public const string SSOAPEnvelopeHeaderElementExists = "SOAP envelope already contain a Header element";

        // Unloaded data access error
        public const string SSOAPHeaderElementNotLoaded = "Header element is not loaded";
        public const string SSOAPHeaderBlockNotLoaded = "Header block is not loaded";
        public const string SSOAPBodyElementNotLoaded = "Body element is not loaded";

        /// <summary>
        /// Version 1 and any unknown value map to the SOAP 1.1 envelope namespace, and version 2
        /// maps to the default SOAP 1.2 namespace; Version 0, for example, returns the same text as
        /// Version 1.
        /// </summary>
        public static string GetSOAPNamespaceURI(short Version)
        {
            string Result;
            switch (Version)
            {
                case SOAP_v1_1:
                    Result = "http://schemas.xmlsoap.org/soap/envelope/";
                    break;
                case SOAP_v1_2:
                    Result = SBXMLDefs.__Global.xmlSOAPEnvelopeNamespace_v1_2.DefaultVersion;
                    break;
                default:
                    Result = "http://schemas.xmlsoap.org/soap/envelope/";
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Returns the value of the first attribute, in attribute order, whose local name is
        /// exactly Id, ID or id and whose namespace is the SOAP security 2000-12 one or empty; a
        /// name such as iD, or an Id in another namespace, is ignored, and the empty string comes
        /// back when nothing matches.
        /// </summary>
        public static string SOAPSecGetElementId(TElXMLDOMElement Element)
        {
            if (Element == null)
                throw new EElXMLSOAPError(725003, "No XML element available.");

            string Result = "";
            for (int i = 0; i <= Element.Attributes.Count - 1; i++)
            {
                TElXMLDOMNode n = Element.Attributes[i];
                if ((n.NodeType == SBXMLDefs.TXMLNodeType.ntAttribute) &&
                    ((n.LocalName == "Id") ||
                      (n.LocalName == "ID") ||
                      (n.LocalName == "id")
                    ) &&
                    ((n.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12") ||
                      SBStrUtils.__Global.StringIsEmpty(n.NamespaceURI)
                    ))
                {
                    Result = n.NodeValue;
                    return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Overwrites the first attribute that matches the same rule as SOAPSecGetElementId. Only
        /// when none matches does it add an Id attribute in the SOAP security 2000-12 namespace, so
        /// an element whose only Id is in another namespace ends up with two Id attributes.
        /// </summary>
        public static void SOAPSecSetElementId(TElXMLDOMElement Element, string Value)
        {
            if (Element == null)
                throw new EElXMLSOAPError(725003, "No XML element available.");

            for (int i = 0; i <= Element.Attributes.Count - 1; i++)
            {
                TElXMLDOMNode n = Element.Attributes[i];
                if ((n.NodeType == SBXMLDefs.TXMLNodeType.ntAttribute) &&
                    ((n.LocalName == "Id") ||
                      (n.LocalName == "ID") ||
                      (n.LocalName == "id")
                    ) &&
                    ((n.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12") ||
                      SBStrUtils.__Global.StringIsEmpty(n.NamespaceURI)
                    ))
                {
                    n.NodeValue = Value;
                    return;
                }
            }
            Element.SetAttributeNS("http://schemas.xmlsoap.org/soap/security/2000-12", "Id", Value);
        }
    }
}
