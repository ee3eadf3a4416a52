/*
 * Represents the OrganizationName child; all behaviour comes from the localized-name base class,
 * and the constructor only sets FElementName to OrganizationName.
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
    public class TElSAMLOrganizationNameElement : TElSAMLLocalizedNameType {
        public TElSAMLOrganizationNameElement() {
            FElementName = "OrganizationName";
        }

        public override void Destroy() {
            base.Destroy();
        }
    }
}
