/*
 * Models the XAdES RevocationValues element, which groups CRL values, OCSP values and other values
 * under an optional Id. The constructor creates the three child lists, which this object owns and
 * frees in Destroy, while Clear only empties them. LoadFromXML reads each group's children from
 * XML into the lists. SaveToXML writes the groups back under the element, each wrapped in its
 * group element and only when it has entries. The CRL and OCSP lists can later parse their raw
 * entries through their own indexers.
 */
using System;
using System.Runtime.CompilerServices;

using SBUtils;
using SBTypes_Source;
using SBConstants;
using SBSHA;
using SBHMAC;
using SBCustomCertStorage;
using SBSHA1;
using SBCRL;
using SBDateTime;
using SBOCSPCommon;
using SBX509;
using SBOCSPClient;
using SBPKCS12;
using SBX509Extensions;
using SBXMLDefs;
using SBXMLCore;
using SBXMLAdES;

namespace SBXMLAdES
{
    public class TElXMLRevocationValues : TElXMLAdESElement
    {
        new public class MetaClass : TElXMLAdESElement.MetaClass
        {

            protected MetaClass() { }
            public static readonly MetaClass Instance = new MetaClass();
            
            public override Type ActualType() { return typeof(TElXMLRevocationValues); }

            public new object @new(short AVersion) { return new TElXMLRevocationValues(AVersion); }

            public new object @new(short AVersion, string AName) { return new TElXMLRevocationValues(AVersion, AName); }

            public override object @new(short AVersion, string AName, bool SupportedV141) { return new TElXMLRevocationValues(AVersion, AName, SupportedV141); }

        }

        /// <summary>
        /// Value of the Id attribute; an empty value means the attribute is left out when saving.
        /// </summary>
        protected string FID;
        protected TElXMLCRLValues FCRLValues;
        protected TElXMLOCSPValues FOCSPValues;
        protected TElXMLAnyTypeList FOtherValues;
        
        /// <summary>
        /// Creates a new element of this type with the given version and the default name.
        /// </summary>
        override protected TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement _result = new TElXMLRevocationValues(AVersion);
            return _result;
        }
        
        /// <summary>
        /// The default name is RevocationValues, with the version 1.4.1 flag off.
        /// </summary>
        public TElXMLRevocationValues(short AVersion) : this( AVersion, "RevocationValues", false) {}


        public TElXMLRevocationValues(short AVersion, string AName) : this( AVersion, AName, false) {}


        /// <summary>
        /// The child lists are created here and never replaced, so the properties below return the
        /// same list objects for the life of this element.
        /// </summary>
        public TElXMLRevocationValues(short AVersion, string AName, bool SupportedV141) : base( AVersion, AName, SupportedV141)
        {
            this.FCRLValues = new TElXMLCRLValues();
            this.FOCSPValues = new TElXMLOCSPValues();
            this.FOtherValues = new TElXMLAnyTypeList();
            this.FID = SBXMLDefs.__Global.EmptyXMLString;
        }


        public override void Destroy()
        {
            { object Obj = FCRLValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FCRLValues = (TElXMLCRLValues)Obj; }
            { object Obj = FOCSPValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FOCSPValues = (TElXMLOCSPValues)Obj; }
            { object Obj = FOtherValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FOtherValues = (TElXMLAnyTypeList)Obj; }
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }



        /// <summary>
        /// Keeps the list objects but empties them and resets Id, so references obtained from the
        /// properties stay valid.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.FCRLValues.Clear();
            this.FOCSPValues.Clear();
            this.FOtherValues.Clear();
            this.FID = SBXMLDefs.__Global.EmptyXMLString;
        }

        /// <summary>
        /// Reports empty only when Id is null or empty and all three lists have no entries; the
        /// entries' own IsEmpty is not consulted.
        /// </summary>
        public override bool IsEmpty()
        {
            return (((((this.FID == null) || (this.FID.Length == 0)) && (this.FCRLValues.Count == 0)) && (this.FOCSPValues.Count == 0)) && (this.FOtherValues.Count == 0));
        }

        /// <summary>
        /// Reads Id, then each group found by name in this element's namespace. Existing entries
        /// are not removed first, so loading into a used object appends to it. Child names are
        /// compared in lower case, so CRLValue and crlvalue match alike; text, comments and unknown
        /// elements are skipped.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            this.FID = Element["Id"];
            var E = SBXMLSec.__Global.FindChildElementXAdES(Element, "CRLValues", this.FNamespaceURI);
            if (E != null)
            {
                var curNode = E.FirstChild;
                while (curNode != null)
                {
                    if ((curNode.NodeType == SBXMLCore.TBAXMLNodeType.ntElement) && (SBStrUtils.__Global.StringToLowerInvariant(curNode.LocalName) == "crlvalue"))
                    {
                        // A CRLValue child is stored as a plain encapsulated data element under
                        // its own name, while EncapsulatedCRLValue gets the CRL-specific type;
                        // both go into the same list. If loading one fails, it is freed and the
                        // error rethrown, and entries added before it stay in the list.
                        TElXMLEncapsulatedPKIData CRLValue = new TElXMLEncapsulatedPKIData((short)(this.FVersion), "CRLValue");
                        try
                        {
                            CRLValue.LoadFromXML(curNode as TElXMLDOMElement);
                            FCRLValues.Add(CRLValue);
                        }
                        catch (System.Exception)
                        {
                            { object Obj = CRLValue; SBUtils.__Global.FreeAndNil(ref Obj) ; CRLValue = (TElXMLEncapsulatedPKIData)Obj; }
                            throw;
                        }
                    }
                    else if ((curNode.NodeType == SBXMLCore.TBAXMLNodeType.ntElement) && (SBStrUtils.__Global.StringToLowerInvariant(curNode.LocalName) == "encapsulatedcrlvalue"))
                    {
                        TElXMLEncapsulatedPKIData CRLValue = new TElXMLEncapsulatedCRLValue((short)(this.FVersion));
                        try
                        {
                            CRLValue.LoadFromXML(curNode as TElXMLDOMElement);
                            FCRLValues.Add(CRLValue);
                        }
                        catch (System.Exception)
                        {
                            { object Obj = CRLValue; SBUtils.__Global.FreeAndNil(ref Obj) ; CRLValue = (TElXMLEncapsulatedPKIData)Obj; }
                            throw;
                        }
                    }
                    curNode = curNode.NextSibling;
                }
            }


            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "OCSPValues", this.FNamespaceURI);
            if (E != null)
            {
                var curNode = E.FirstChild;
                while (curNode != null)
                {
                    // OCSPValue and EncapsulatedOCSPValue children are handled the same way as the
                    // CRL ones and end up in the OCSP list.
                    if ((curNode.NodeType == SBXMLCore.TBAXMLNodeType.ntElement) && (SBStrUtils.__Global.StringToLowerInvariant(curNode.LocalName) == "ocspvalue"))
                    {
                        TElXMLEncapsulatedPKIData OCSPValue = new TElXMLEncapsulatedPKIData((short)(this.FVersion), "OCSPValue");
                        try
                        {
                            OCSPValue.LoadFromXML(curNode as TElXMLDOMElement);
                            FOCSPValues.Add(OCSPValue);
                        }
                        catch (System.Exception)
                        {
                            { object Obj = OCSPValue; SBUtils.__Global.FreeAndNil(ref Obj) ; OCSPValue = (TElXMLEncapsulatedPKIData)Obj; }
                            throw;
                        }
                    }
                    else if ((curNode.NodeType == SBXMLCore.TBAXMLNodeType.ntElement) && (SBStrUtils.__Global.StringToLowerInvariant(curNode.LocalName) == "encapsulatedocspvalue"))
                    {
                        TElXMLEncapsulatedPKIData OCSPValue = new TElXMLEncapsulatedOCSPValue((short)(this.FVersion));
                        try
                        {
                            OCSPValue.LoadFromXML(curNode as TElXMLDOMElement);
                            FOCSPValues.Add(OCSPValue);
                        }
                        catch (System.Exception)
                        {
                            { object Obj = OCSPValue; SBUtils.__Global.FreeAndNil(ref Obj) ; OCSPValue = (TElXMLEncapsulatedPKIData)Obj; }
                            throw;
                        }
                    }
                    curNode = curNode.NextSibling;
                }
            }


            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "OtherValues", this.FNamespaceURI);
            if (E != null)
            {
                var curNode = E.FirstChild;
                while (curNode != null)
                {
                    if ((curNode.NodeType == SBXMLCore.TBAXMLNodeType.ntElement) && (SBStrUtils.__Global.StringToLowerInvariant(curNode.LocalName) == "othervalue"))
                    {
                        // Only OtherValue children are taken from OtherValues, and each is loaded
                        // as a generic any-type element.
                        TElXMLAnyType OtherValue = new TElXMLAnyType((short)(this.FVersion), "OtherValue");
                        try
                        {
                            OtherValue.LoadFromXML(curNode as TElXMLDOMElement);
                            FOtherValues.Add(OtherValue);
                        }
                        catch (System.Exception)
                        {
                            { object Obj = OtherValue; SBUtils.__Global.FreeAndNil(ref Obj) ; OtherValue = (TElXMLAnyType)Obj; }
                            throw;
                        }
                    }
                    curNode = curNode.NextSibling;
                }
            }
        }

        /// <summary>
        /// Builds the base element and adds Id only when it is non-empty. It then appends the
        /// CRLValues, OCSPValues and OtherValues groups in that order, skipping any group with no
        /// entries.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement E = null;
            var Result = base.SaveToXML(Document, Formatter);
            if ((this.FID != null) && (this.FID.Length > 0))
                Result["Id"] = this.FID;
            if (this.FCRLValues.Count > 0)
            {
                E = Document.CreateElementNS(this.FNamespaceURI, "CRLValues");
                TElXMLCustomFormatter.Push(Formatter, Result);
                int LastIndex = (int)(this.FCRLValues.Count - 1);
                // Each entry is renamed to EncapsulatedCRLValue before output, so an entry loaded
                // as CRLValue is written under that name, and the rename stays on the entry
                // afterwards. The cast selects the base list indexer, which returns the stored
                // element rather than the parsed CRL the derived indexer would produce. The
                // formatter is pushed with the parent element while children are added, and popped
                // before the group element is appended to the parent.
                for (int i = 0; i <= LastIndex; i++)
                {
                    ((TElXMLEncapsulatedPKIDataList)FCRLValues)[i].FName = "EncapsulatedCRLValue";
                    TElXMLCustomFormatter.AppendElement(Formatter, E, ((TElXMLEncapsulatedPKIDataList)FCRLValues)[i], Document);
                }
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            if (this.FOCSPValues.Count > 0)
            {
                // The OCSP group follows the same steps, renaming every entry to
                // EncapsulatedOCSPValue.
                E = Document.CreateElementNS(this.FNamespaceURI, "OCSPValues");
                TElXMLCustomFormatter.Push(Formatter, Result);
                int LastIndex = (int)(this.FOCSPValues.Count - 1);
                for (int i = 0; i <= LastIndex; i++)
                {
                    ((TElXMLEncapsulatedPKIDataList)FOCSPValues)[i].FName = "EncapsulatedOCSPValue";
                    TElXMLCustomFormatter.AppendElement(Formatter, E, ((TElXMLEncapsulatedPKIDataList)FOCSPValues)[i], Document);
                }
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            if (this.FOtherValues.Count > 0)
            {
                E = Document.CreateElementNS(this.FNamespaceURI, "OtherValues");
                TElXMLCustomFormatter.Push(Formatter, Result);
                int LastIndex = (int)(this.FOtherValues.Count - 1);
                for (int i = 0; i <= LastIndex; i++)
                {
                    // Other values are always written under the name OtherValue.
                    FOtherValues[i].FName = "OtherValue";
                    TElXMLCustomFormatter.AppendElement(Formatter, E, FOtherValues[i], Document);
                }
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
            return Result;
        }



        #region Properties Implementation

        /// <summary>
        /// Setting ID to an empty string drops the Id attribute from the next save.
        /// </summary>
        public string ID { get { return this.FID; } set { this.FID = value; } }

        /// <summary>
        /// The list properties have no setter; callers add to or clear the owned lists in place.
        /// </summary>
        public TElXMLCRLValues CRLValues { get { return this.FCRLValues; } }

        public TElXMLOCSPValues OCSPValues { get { return this.FOCSPValues; } }

        public TElXMLAnyTypeList OtherValues { get { return this.FOtherValues; } }


#endregion

        public override TElXMLAdESElement.MetaClass GetMetaClass() {return  TElXMLRevocationValues.MetaClass.Instance;}
        // TElXMLRevocationValues

    }
} // SBXMLAdES
