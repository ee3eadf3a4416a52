/*
 * Defines the UnsignedDataObjectProperty element as a generic any-type element with its own
 * default name, factory metaclass and instance creation.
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
    public class TElXMLUnsignedDataObjectProperty : TElXMLAnyType
    {
        new public class MetaClass : TElXMLAnyType.MetaClass
        {

            protected MetaClass() { }
            public static readonly MetaClass Instance = new MetaClass();
            
            public override Type ActualType() { return typeof(TElXMLUnsignedDataObjectProperty); }

            public new object @new(short AVersion) { return new TElXMLUnsignedDataObjectProperty(AVersion); }

            public new object @new(short AVersion, string AName) { return new TElXMLUnsignedDataObjectProperty(AVersion, AName); }

            public override object @new(short AVersion, string AName, bool SupportedV141) { return new TElXMLUnsignedDataObjectProperty(AVersion, AName, SupportedV141); }

        }
        
        /// <summary>
        /// Returns a new element of this type with the given version and the default name.
        /// </summary>
        override protected TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement _result = new TElXMLUnsignedDataObjectProperty(AVersion);
            return _result;
        }
        
        /// <summary>
        /// The default name is UnsignedDataObjectProperty, with the version 1.4.1 flag off.
        /// </summary>
        public TElXMLUnsignedDataObjectProperty(short AVersion) : this( AVersion, "UnsignedDataObjectProperty", false) {}


        public TElXMLUnsignedDataObjectProperty(short AVersion, string AName) : this( AVersion, AName, false) {}


        public TElXMLUnsignedDataObjectProperty(short AVersion, string AName, bool SupportedV141) : base( AVersion, AName, SupportedV141) {}


        /// <summary>
        /// Returns the singleton so that callers working through the metaclass see this type.
        /// </summary>
        public override TElXMLAdESElement.MetaClass GetMetaClass() {return  TElXMLUnsignedDataObjectProperty.MetaClass.Instance;}
        // TElXMLUnsignedDataObjectProperty

    }
} // SBXMLAdES
