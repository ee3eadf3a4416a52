/*
 * Declares the consent kinds; their ordinals 0 to 6 match the sct constants that ConsentToStr
 * turns into consent URNs.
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

namespace SBXMLSAMLProtocol {
    internal enum TSBSAMLConsent { scUnspecified = 0, scObtained, scPrior, scImplicit, scExplicit, scUnavailable, scInapplicable }
}
