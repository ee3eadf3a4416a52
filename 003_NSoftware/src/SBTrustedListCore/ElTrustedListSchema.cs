/*
 * Defines two schema nodes. The first is an attributed URI, whose element text is the URI and
 * whose optional "type" attribute holds the URI type. The second is an electronic address, a
 * multilingual URI list that for TSL versions other than 4 and 5 is saved as a plain URI list.
 * Both follow the TElTSLNode assign, clear, load and save protocol.
 */
using System;

using SBUtils;

using SBStrUtils;

namespace SBTrustedListCore
{
    public class TElTSLAttributedURI : TElTSLNode
    {
        protected internal string FURI;

        protected internal string FURIType;

        /// <summary>
        /// The default element name is empty, so callers normally use the other constructor to give
        /// one.
        /// </summary>
        public TElTSLAttributedURI()
            :
            this("")
        {
        }

        public TElTSLAttributedURI(string AXMLName)
            :
            base(AXMLName)
        {
            FURI = SBStrUtils.__Global.EmptyString;
            FURIType = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FURI);
            SBUtils.__Global.ReleaseString(ref FURIType);
            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            if (!(Source is TElTSLAttributedURI))
                throw new EElTSLError(741381,"Invalid type cast");
            
            base.Assign(Source);
            
            FURI = ((TElTSLAttributedURI) (Source)).FURI;
            FURIType = ((TElTSLAttributedURI) (Source)).FURIType;
        }

        public override void Clear()
        {
            base.Clear();
            SBUtils.__Global.ReleaseString(ref FURI);
            SBUtils.__Global.ReleaseString(ref FURIType);
        }

        /// <summary>
        /// True only when both the URI and its type are empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = (SBStrUtils.__Global.GetLength( FURI) == 0) && (SBStrUtils.__Global.GetLength( FURIType) == 0);
            return result;
        }

        /// <summary>
        /// Overwrites both fields: the URI from the element's text and the type from its "type"
        /// attribute.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
        {
            base.LoadFromXML(Element, ATSLVersion);
            FURI = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
            FURIType = SBXMLUtils.__Global.XMLStringToString(Element["type"]);
        }

        /// <summary>
        /// The type attribute is written only when non-empty, but the URI text is always appended,
        /// even when it is empty.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);

            if (SBStrUtils.__Global.GetLength( FURIType) > 0)
                result["type"] = SBXMLUtils.__Global.StringToXMLString(FURIType);

            SBXMLCore.TElXMLCustomFormatter.AppendText(
                Formatter, result, SBXMLUtils.__Global.StringToXMLString(FURI), SBXMLCore.__Global.fetText);

            return result;
        }

        public string URI
        {
            get
            {
                return FURI;
            }
            set
            {
                FURI = value;
            }
        }
        public string URIType
        {
            get
            {
                return FURIType;
            }
            set
            {
                FURIType = value;
            }
        }
        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        new public class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance = new MetaClass();
        
            protected MetaClass() {}

            public override System.Type ActualType() {
                return typeof(TElTSLAttributedURI);
            }

            new public object @new() {
                return new TElTSLAttributedURI();
            }

            public override object @new(string AXMLName) {
                return new TElTSLAttributedURI(AXMLName);
            }

        }
    }
    
    /// <summary>
    /// Saved under the element name "ElectronicAddress" by default.
    /// </summary>
    public class TElTSLElectronicAddress : TElTSLMultiLangURIList
    {
        public TElTSLElectronicAddress()
            :
            base("ElectronicAddress")
        {
        }

        public TElTSLElectronicAddress(string AXMLName)
            :
            base(AXMLName)
        {
        }

        /// <summary>
        /// Versions 4 and 5 use the inherited multilingual form. Any other version copies each
        /// entry's URI, without its language, into a temporary TElTSLURIList named
        /// ElectronicAddress and saves that. For example, two entries in different languages become
        /// two plain URIs. The temporary list is freed in the finally block even if saving throws,
        /// and the returned element is also kept in FXMLElement.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            TElTSLURIList TmpList;
            TElTSLMultiLangURI TmpURI;
            SBXMLCore.TElXMLDOMElement result;
            if ((FTSLVersion == 4) || (FTSLVersion == 5))
                result = base.SaveToXML(Document, Formatter);
            else
            {
                TmpList = new TElTSLURIList("ElectronicAddress");
                try
                {
                    // The temporary list must use this node's version so it writes the same
                    // namespace.
                    TmpList.FTSLVersion = FTSLVersion;
                    for (int i = 0; i <= (Count - 1); i++)
                    {
                        TmpURI = this[i];
                        TmpList.Add(TmpURI.URI);
                    }

                    FXMLElement = TmpList.SaveToXML(Document, Formatter);
                    result = FXMLElement;
                }
                finally
                {
                    object tmpObj = TmpList;
                    SBUtils.__Global.FreeAndNil(ref tmpObj);
                }
            }

            return result;
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        new public class MetaClass : TElTSLMultiLangURIList.MetaClass
        {
            public readonly static MetaClass Instance = new MetaClass();
        
            protected MetaClass() {}

            public override System.Type ActualType() {
                return typeof(TElTSLElectronicAddress);
            }

            new public object @new() {
                return new TElTSLElectronicAddress();
            }

            public override object @new(string AXMLName) {
                return new TElTSLElectronicAddress(AXMLName);
            }

        }
    }
}
