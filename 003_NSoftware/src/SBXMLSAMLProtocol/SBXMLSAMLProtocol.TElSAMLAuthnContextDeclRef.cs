/*
 * Declares the kinds of authentication context reference; acrClass is a second name for actClass,
 * both 1, matching acrtClass in __Global.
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
    internal enum TSBSAMLAuthnContextRefType { actUnknown = 0, actClass, actDecl,
	// other names the callers use
	acrClass = actClass }
}
