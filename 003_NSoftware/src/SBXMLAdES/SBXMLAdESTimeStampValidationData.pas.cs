/*
 * Models a TimeStampValidationData element that carries an optional Id, an optional URI, and the
 * certificate and revocation values used to validate a time stamp. The two child elements are
 * created lazily by their property getters with this element's version, so reading a property,
 * whether during loading or by a caller, brings the child into existence. Clear and Destroy free
 * both children. SaveToXML writes only the attributes that are set and the children that exist and
 * are not empty.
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
    public class TElXMLTimeStampValidationData : TElXMLAdESElement
    {
        new public class MetaClass : TElXMLAdESElement.MetaClass
        {

            protected MetaClass() { }
            public static readonly MetaClass Instance = new MetaClass();
            
            public override Type ActualType() { return typeof(TElXMLTimeStampValidationData); }

            public new object @new(short AVersion) { return new TElXMLTimeStampValidationData(AVersion); }

            public new object @new(short AVersion, string AName) { return new TElXMLTimeStampValidationData(AVersion, AName); }

            public override object @new(short AVersion, string AName, bool SupportedV141) { return new TElXMLTimeStampValidationData(AVersion, AName, SupportedV141); }

        }

        /// <summary>
        /// Id and URI attributes; an empty value means the attribute is not written.
        /// </summary>
        protected string FID;
        protected string FURI;
        /// <summary>
        /// Owned child elements, null until first requested or assigned; whatever object is held
        /// here is freed by Clear and Destroy.
        /// </summary>
        protected TElXMLCertificateValues FCertificateValues;
        protected TElXMLRevocationValues FRevocationValues;
        
        override protected TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement _result = new TElXMLTimeStampValidationData(AVersion);
            return _result;
        }
        
        /// <summary>
        /// Creates the certificate values on first use, with the same version as this element;
        /// later calls return that same object.
        /// </summary>
        protected SBXMLAdES.TElXMLCertificateValues GetCertificateValues()
        {
            if (this.FCertificateValues == null)
                this.FCertificateValues = new TElXMLCertificateValues((short)(this.FVersion));
            return this.FCertificateValues;
        }

        /// <summary>
        /// Same lazy creation for the revocation values.
        /// </summary>
        protected SBXMLAdES.TElXMLRevocationValues GetRevocationValues()
        {
            if (this.FRevocationValues == null)
                this.FRevocationValues = new TElXMLRevocationValues((short)(this.FVersion));
            return this.FRevocationValues;
        }

        /// <summary>
        /// The default name is TimeStampValidationData. The version 1.4.1 flag is on here, and the
        /// two-argument constructor also passes true.
        /// </summary>
        public TElXMLTimeStampValidationData(short AVersion) : this( AVersion, "TimeStampValidationData", true) {}


        public TElXMLTimeStampValidationData(short AVersion, string AName) : this( AVersion, AName, true) {}


        public TElXMLTimeStampValidationData(short AVersion, string AName, bool SupportedV141) : base( AVersion, AName, SupportedV141)
        {
            this.FID = SBXMLDefs.__Global.EmptyXMLString;
            this.FURI = SBXMLDefs.__Global.EmptyXMLString;
            this.FCertificateValues = null;
            this.FRevocationValues = null;
        }


        public override void Destroy()
        {
            { object Obj = FCertificateValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FCertificateValues = (TElXMLCertificateValues)Obj; }
            { object Obj = FRevocationValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FRevocationValues = (TElXMLRevocationValues)Obj; }
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FURI);
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }



        /// <summary>
        /// Frees both children and sets them to null, so the next property access creates new ones.
        /// RevocationValues.Clear, by contrast, keeps its lists and only empties them.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.FID = SBXMLDefs.__Global.EmptyXMLString;
            this.FURI = SBXMLDefs.__Global.EmptyXMLString;
            { object Obj = FCertificateValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FCertificateValues = (TElXMLCertificateValues)Obj; }
            { object Obj = FRevocationValues; SBUtils.__Global.FreeAndNil(ref Obj) ; FRevocationValues = (TElXMLRevocationValues)Obj; }
        }

        /// <summary>
        /// A missing child counts as empty, so an element whose children were never requested is
        /// empty whenever Id and URI are unset.
        /// </summary>
        public override bool IsEmpty()
        {
            return (((this.FID == null) || (this.FID.Length == 0)) && ((this.FURI == null) || (this.FURI.Length == 0)) && ((FCertificateValues == null) || FCertificateValues.IsEmpty()) && ((FRevocationValues == null) || FRevocationValues.IsEmpty()));
        }

        /// <summary>
        /// Reads Id and URI, then looks up each child under a fixed XAdES namespace string rather
        /// than this element's namespace. Loading goes through the properties, so a child object is
        /// created only when its XML element is present.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            this.FID = Element["Id"];
            this.FURI = Element["URI"];
            var E = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertificateValues", "http://uri.etsi.org/01903/v1.3.2#");
            if (E != null)
                this.CertificateValues.LoadFromXML(E);
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");
            if (E != null)
                this.RevocationValues.LoadFromXML(E);
        }

        /// <summary>
        /// Children are appended through the formatter, certificate values before revocation
        /// values, and only when present and not empty.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            var Result = base.SaveToXML(Document, Formatter);
            if ((this.FID != null) && (this.FID.Length > 0))
                Result["Id"] = this.FID;
            if ((this.FURI != null) && (this.FURI.Length > 0))
                Result["URI"] = this.FURI;
            if ((this.FCertificateValues != null) && (!this.FCertificateValues.IsEmpty()))
                TElXMLCustomFormatter.AppendElement(Formatter, Result, FCertificateValues, Document);
            if ((this.FRevocationValues != null) && (!this.FRevocationValues.IsEmpty()))
                TElXMLCustomFormatter.AppendElement(Formatter, Result, FRevocationValues, Document);
            return Result;
        }



        #region Properties Implementation

        public string ID { get { return this.FID; } set { this.FID = value; } }

        public string URI { get { return this.FURI; } set { this.FURI = value; } }

        /// <summary>
        /// The getter creates the child if it is missing; the setter makes the assigned object the
        /// owned child.
        /// </summary>
        public TElXMLCertificateValues CertificateValues { get { return this.GetCertificateValues(); } set { this.FCertificateValues = value; } }

        public TElXMLRevocationValues RevocationValues { get { return this.GetRevocationValues(); } set { this.FRevocationValues = value; } }


#endregion

        public override TElXMLAdESElement.MetaClass GetMetaClass() {return  TElXMLTimeStampValidationData.MetaClass.Instance;}
        // TElXMLTimeStampValidationData

    }
} // SBXMLAdES
