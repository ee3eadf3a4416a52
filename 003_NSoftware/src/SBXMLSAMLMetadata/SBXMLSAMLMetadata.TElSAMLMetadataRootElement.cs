/*
 * Picks the kind of root object a metadata document needs by comparing only the element's local
 * name, so the namespace plays no part. Any name other than EntityDescriptor or EntitiesDescriptor
 * gives mretUnknown, which LoadFromStream rejects.
 */
using SBBaseClasses;
using SBBoxedTypes;
using SBCustomCertStorage;
using SBHashtable;
using SBINIUtils;
using SBLDAPUtils;
using SBLists;
using SBPDF;
using SBPDFCore;
using SBPointers;
using SBRandom;
using SBSMIME;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;
using SBXMLConsts;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLSig;
using SBXMLUtils;
using SBDumper;

namespace SBXMLSAMLMetadata {
    public class TElSAMLMetadataRootElement : TElSAMLElement {
        public static TSBSAMLMetaRootElementType DetectType(TElXMLDOMElement Element) {
            TSBSAMLMetaRootElementType R = TSBSAMLMetaRootElementType.mretUnknown;
            if (SBStrUtils.__Global.StringEquals(Element.LocalName, "EntityDescriptor")) {
                R = TSBSAMLMetaRootElementType.mretSingleEntity;
            }
            else if (SBStrUtils.__Global.StringEquals(Element.LocalName, "EntitiesDescriptor")) {
                R = TSBSAMLMetaRootElementType.mretMultipleEntities;
            }

            return R;
        }
    }
}
