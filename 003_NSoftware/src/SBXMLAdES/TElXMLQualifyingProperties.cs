/*
 * Models the XAdES QualifyingProperties element: Id and Target attributes plus optional
 * SignedProperties and UnsignedProperties children, created on demand. Reading either property
 * creates an empty child, but SaveToXML and IsEmpty look only at the fields, so an empty or absent
 * child is never written. Loading first runs the base name and namespace check, then reads the
 * attributes and loads each child found in the same namespace. Saving declares the xades prefix,
 * adds a second prefix for version 4, and appends the children through the formatter. Clear and
 * Destroy free both children.
 */
using System;

using SBSimpleSerial;
using SBPEM;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBBlowfish;
using SBTwofish;
using SBCustomCertStorage;
using SBRDN;
using SBEncryptedPK;
using SBPKCS12;
using SBPublicKeyCert;
using SBAES;
using SBHMAC;
using SBRSA;
using SBUtils;
using SBConstants;
using SBRijndael;
using SBPGPKeys;
using SBPGPKR;
using SBPGPKeyHkp;

using SBMD;

using SBSHA;
using SBPK11897;
using SBDSA;
using SBPGPKeyB64;

using SBNameSpaceManager;

using SBRandomBase;

using SBCRC;

using SBECC;

using SBSSLCommon;

using SBASN1Template;

using SBDHKR;

using SBALKHelpers;

using SBDSACommon;

using SBXMLAHelpers;

using SBTimestampAPI;

using SBXMLBase;

using SBXMLUtils;

using SBXMLDefs;

using SBXMLEnc;

using SBXMLCore;
using SBSHA1;

namespace SBXMLAdES
{
    /// <summary>
    /// Defaults to the element name "QualifyingProperties" and reuses the base namespace handling.
    /// </summary>
    public class TElXMLQualifyingProperties : TElXMLAdESElement
    {
        protected string FID;
        protected string FTarget;
        /// <summary>
        /// May be null until the property getter runs, and it is owned and freed by this object.
        /// </summary>
        protected TElXMLSignedProperties FSignedProperties;
        protected TElXMLUnsignedProperties FUnsignedProperties;
        /// <summary>
        /// These are prefixes declared on the saved element. They can be changed through the
        /// properties before SaveToXML is called.
        /// </summary>
        protected string FXAdESPrefix;
        protected string FXAdESv141Prefix;

        protected override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement a = new TElXMLQualifyingProperties(AVersion);
            return a;
        }


        /// <summary>
        /// The child is created lazily with this object's version. After Clear frees it, the next
        /// read creates a new empty one.
        /// </summary>
        protected TElXMLSignedProperties GetSignedProperties()
        {
            if (FSignedProperties == null)
            {
                FSignedProperties = new TElXMLSignedProperties(FVersion);
            }
            TElXMLSignedProperties a = FSignedProperties;
            return a;
        }

        protected TElXMLUnsignedProperties GetUnsignedProperties()
        {
            if (FUnsignedProperties == null)
            {
                FUnsignedProperties = new TElXMLUnsignedProperties(FVersion);
            }
            TElXMLUnsignedProperties a = FUnsignedProperties;
            return a;
        }

        public TElXMLQualifyingProperties(short AVersion) : this(AVersion, "QualifyingProperties", false)
        {}

        public TElXMLQualifyingProperties(short AVersion, string AName) : this(AVersion, AName, false)
        {}

        public TElXMLQualifyingProperties(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FXAdESPrefix = "xades";
            FXAdESv141Prefix = "xadesv141";
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FTarget = SBXMLDefs.__Global.EmptyXMLString;
            FSignedProperties = null;
            FUnsignedProperties = null;
        }

        public override void Destroy()
        {
            object a = FSignedProperties;
            SBUtils.__Global.FreeAndNil(ref a);
            FSignedProperties = (TElXMLSignedProperties)a;
            a = FUnsignedProperties;
            SBUtils.__Global.FreeAndNil(ref a);
            FUnsignedProperties = (TElXMLUnsignedProperties)a;
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FTarget);
            SBUtils.__Global.ReleaseString(ref FXAdESPrefix);
            SBUtils.__Global.ReleaseString(ref FXAdESv141Prefix);
            base.Destroy();
        }

        /// <summary>
        /// Assign is not supported here and throws for any source, so Clone on this type raises the
        /// same error after creating the instance.
        /// </summary>
        public override void Assign(TElXMLAdESElement Source)
        {
            throw new SBXMLDefs.EElXMLAdESError("Not implemented");
        }

        public override void Clear()
        {
            base.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FTarget = SBXMLDefs.__Global.EmptyXMLString;
            // Both children are freed and set to null, so the next property read starts over with
            // empty ones.
            object a = FSignedProperties;
            SBUtils.__Global.FreeAndNil(ref a);
            FSignedProperties = (TElXMLSignedProperties)a;
            a = FUnsignedProperties;
            SBUtils.__Global.FreeAndNil(ref a);
            FUnsignedProperties = (TElXMLUnsignedProperties)a;
        }

        public override bool IsEmpty()
        {
            string b = FID;
            int c;
            if (b != null)
                c = b.Length;
            else
                c = 0;
            bool f;
            if (c == 0)
            {
                string d = FTarget;
                int e;
                if (d != null)
                    e = d.Length;
                else
                    e = 0;
                f = e == 0;
            }
            else
            {
                f = false;
            }
            // The result is true only when Id and Target are both null or empty and each child is
            // null or reports empty. For example, an Id of "" with a Target of "#sig" gives false.
            bool a = (f && ((FSignedProperties != null) ? FSignedProperties.IsEmpty() : true) && ((FUnsignedProperties != null) ? FUnsignedProperties.IsEmpty() : true));
            return a;
        }

        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            TElXMLQualifyingProperties b = this;
            // The base call clears this object and throws on a null element or a wrong name or
            // namespace, so Element is known to be non-null below.
            base.LoadFromXML(Element);
            FID = Element["Id"];
            FTarget = Element["Target"];
            SBXMLCore.TElXMLDOMElement a = SBXMLSec.__Global.FindChildElementXAdES(Element,
                "SignedProperties", FNamespaceURI);
            if (a != null)
            {
                // The child is created only when the element exists in the XML, because the
                // property getter builds it on first access.
                b.SignedProperties.LoadFromXML(a);
            }
            a = SBXMLSec.__Global.FindChildElementXAdES(Element,
                "UnsignedProperties", FNamespaceURI);
            if (a != null)
            {
                b.UnsignedProperties.LoadFromXML(a);
            }
        }

        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement a = base.SaveToXML(Document, Formatter);
            // The main prefix is always bound to this element's namespace. The v1.4.1 prefix is
            // added only when FVersion is 4.
            SBXMLUtils.__Global.AddPrefixes(a, FXAdESPrefix, FNamespaceURI);
            if (FVersion == 4)
            {
                SBXMLUtils.__Global.AddPrefixes(a, FXAdESv141Prefix, "http://uri.etsi.org/01903/v1.4.1#");
            }
            // Target is always written, even when empty, while Id is written only when it has
            // text.
            a["Target"] = FTarget;
            string b = FID;
            int c;
            if (b != null)
                c = b.Length;
            else
                c = 0;
            if (c > 0)
            {
                a["Id"] = FID;
            }
            // A child is serialized only when it exists and is not empty, so reading a property
            // alone leaves no trace in the output.
            if ((FSignedProperties != null) ? !FSignedProperties.IsEmpty() : false)
            {
                SBXMLCore.TElXMLCustomFormatter.AppendElement((SBXMLCore.TElXMLCustomFormatter)Formatter, a, (SBXMLCore.TElXMLCustomElement)FSignedProperties, (SBXMLCore.TElXMLDOMDocument)Document);
            }
            if ((FUnsignedProperties != null) ? !FUnsignedProperties.IsEmpty() : false)
            {
                SBXMLCore.TElXMLCustomFormatter.AppendElement((SBXMLCore.TElXMLCustomFormatter)Formatter, a, (SBXMLCore.TElXMLCustomElement)FUnsignedProperties, (SBXMLCore.TElXMLDOMDocument)Document);
            }
            return a;
        }

        public string XAdESPrefix
        {
            get
            {
                return FXAdESPrefix;
            }
            set
            {
                FXAdESPrefix = value;
            }
        }

        public string XAdESv141Prefix
        {
            get
            {
                return FXAdESv141Prefix;
            }
            set
            {
                FXAdESv141Prefix = value;
            }
        }

        public string ID
        {
            get
            {
                return FID;
            }
            set
            {
                FID = value;
            }
        }

        public string Target
        {
            get
            {
                return FTarget;
            }
            set
            {
                FTarget = value;
            }
        }

        public TElXMLSignedProperties SignedProperties
        {
            get
            {
                TElXMLQualifyingProperties a = this;
                return a.GetSignedProperties();
            }
            set
            {
                // The assigned object becomes owned by this instance, and Clear or Destroy will
                // free it.
                FSignedProperties = value;
            }
        }

        public TElXMLUnsignedProperties UnsignedProperties
        {
            get
            {
                TElXMLQualifyingProperties a = this;
                return a.GetUnsignedProperties();
            }
            set
            {
                FUnsignedProperties = value;
            }
        }
        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass()
            {
            }
            public override Type ActualType()
            {
                return typeof(TElXMLQualifyingProperties);
            }
            /// <summary>
            /// This overload is declared without override. It is only reached through a reference
            /// typed as this nested MetaClass, and a call through the base MetaClass type runs the
            /// base method, which throws.
            /// </summary>
            public object @new(short AVersion)
            {
                return new TElXMLQualifyingProperties(AVersion);
            }
            public object @new(short AVersion, string AName)
            {
                return new TElXMLQualifyingProperties(AVersion, AName);
            }
            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLQualifyingProperties(AVersion, AName, SupportedV141);
            }
        }

        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return TElXMLQualifyingProperties.MetaClass.Instance;
        }

    }
}
