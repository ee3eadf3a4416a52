/*
 * Gathers SAML protocol constants and two helpers. The constants are status, consent, NameID
 * format, confirmation method, logout reason and authentication context class URNs, plus
 * comparison words, error texts and integer codes. ConsentToStr turns an sct code into its consent
 * URN, and SubstituteID reads whichever of three ID attributes an element carries. Unit derives
 * from __Global without members, so each constant and helper is reachable through either name.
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
    /// <summary>
    /// Holds only constants and static helpers; there is no instance state.
    /// </summary>
    public class __Global  {
        // SAML 2.0 Status Values
        public const string xmlSAMLStatusSuccess = "urn:oasis:names:tc:SAML:2.0:status:Success";
        /// <summary>
        /// Prefixed-name form of Success, kept alongside the URN form above.
        /// </summary>
        public const string xmlSAMLStatusSuccess10 = "samlp:Success";
        public const string xmlSAMLStatusRequester = "urn:oasis:names:tc:SAML:2.0:status:Requester";
        public const string xmlSAMLStatusResponder = "urn:oasis:names:tc:SAML:2.0:status:Responder";
        public const string xmlSAMLStatusVersionMismatch = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";

        // SAML 2.0 Consent Values
        public const string xmlSAMLConsentUnspecified = "urn:oasis:names:tc:SAML:2.0:consent:unspecified";
        public const string xmlSAMLConsentObtained = "urn:oasis:names:tc:SAML:2.0:consent:obtained";
        public const string xmlSAMLConsentPrior = "urn:oasis:names:tc:SAML:2.0:consent:prior";
        public const string xmlSAMLConsentImplicit = "urn:oasis:names:tc:SAML:2.0:consent:current-implicit";
        public const string xmlSAMLConsentExplicit = "urn:oasis:names:tc:SAML:2.0:consent:current-explicit";
        public const string xmlSAMLConsentUnavailable = "urn:oasis:names:tc:SAML:2.0:consent:unavailable";
        public const string xmlSAMLConsentInapplicable = "urn:oasis:names:tc:SAML:2.0:consent:inapplicable";

        // SAML 2.0 Second-level Status Values
        public const string xmlSAMLStatusAuthnFailed = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";
        public const string xmlSAMLStatusInvalidAttrNameOrValue = "urn:oasis:names:tc:SAML:2.0:status:InvalidAttrNameOrValue";
        public const string xmlSAMLStatusInvalidNameIDPolicy = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";
        public const string xmlSAMLStatusNoAuthnContext = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";
        public const string xmlSAMLStatusNoAvailableIDP = "urn:oasis:names:tc:SAML:2.0:status:NoAvailableIDP";
        public const string xmlSAMLStatusNoPassive = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";
        public const string xmlSAMLStatusNoSupportedIDP = "urn:oasis:names:tc:SAML:2.0:status:NoSupportedIDP";
        public const string xmlSAMLStatusPartialLogout = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";
        public const string xmlSAMLStatusProxyCountExceeded = "urn:oasis:names:tc:SAML:2.0:status:ProxyCountExceeded";
        public const string xmlSAMLStatusRequestDenied = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";
        public const string xmlSAMLStatusRequestUnsupported = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";
        public const string xmlSAMLStatusRequestVersionDeprecated = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionDeprecated";
        public const string xmlSAMLStatusRequestVersionTooHigh = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooHigh";
        public const string xmlSAMLStatusRequestVersionTooLow = "urn:oasis:names:tc:SAML:2.0:status:RequestVersionTooLow";
        public const string xmlSAMLStatusResourceNotRecognized = "urn:oasis:names:tc:SAML:2.0:status:ResourceNotRecognized";
        public const string xmlSAMLStatusTooManyResponses = "urn:oasis:names:tc:SAML:2.0:status:TooManyResponses";
        public const string xmlSAMLStatusUnknownAttrProfile = "urn:oasis:names:tc:SAML:2.0:status:UnknownAttrProfile";
        public const string xmlSAMLStatusUnknownPrincipal = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";
        public const string xmlSAMLStatusUnsupportedBinding = "urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding";

        // SAML 2.0 NameID Policy Formats
        public const string xmlSAMLNameIDPolicyFormatUnspecified = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
        public const string xmlSAMLNameIDPolicyFormatEncrypted = "urn:oasis:names:tc:SAML:2.0:nameid-format:encrypted";

        // SAML 2.0 Subject Confirmation Methods
        public const string xmlSAMLConfirmationHolderOfKey = "urn:oasis:names:tc:SAML:2.0:cm:holder-of-key";

        public const string xmlSAMLConfirmationMethodSenderVouches = "urn:oasis:names:tc:SAML:2.0:cm:sender-vouches";
        public const string xmlSAMLConfirmationMethodBearer = "urn:oasis:names:tc:SAML:2.0:cm:bearer";

        // SAML 2.0 Logout Reasons
        public const string xmlSAMLLogoutReasonUser = "urn:oasis:names:tc:SAML:2.0:logout:user";
        public const string xmlSAMLLogoutReasonAdmin = "urn:oasis:names:tc:SAML:2.0:logout:admin";

        // SAML 2.0 authentication context class constants
        public const string xmlSAMLAuthnContextClassInternetProtocol = "urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol";
        public const string xmlSAMLAuthnContextClassInternetProtocolPassword = "urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocolPassword";
        public const string xmlSAMLAuthnContextClassPassword = "urn:oasis:names:tc:SAML:2.0:ac:classes:Password";
        public const string xmlSAMLAuthnContextClassPasswordProtectedTransport = "urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport";
        public const string xmlSAMLAuthnContextClassTLSClient = "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
        public const string xmlSAMLAuthnContextClassUnspecified = "urn:oasis:names:tc:SAML:2.0:ac:classes:unspecified";

        /// <summary>
        /// acctExact to acctBetter below use the same four names, numbered 1 to 4, with acctNone as
        /// 0.
        /// </summary>
        public const string SExact = "exact";
        public const string SMinimum = "minimum";
        public const string SMaximum = "maximum";
        public const string SBetter = "better";

        public const string SUnknownRequestType = "Unknown request type";
        public const string SUnknownResponseType = "Unknown response type";
        public const string SWrongResponseName = "Wrong response name";
        public const string SWrongRequestType = "Wrong request type";

        public const int spoUseIssuer = 1;

        /// <summary>
        /// Codes accepted by ConsentToStr, in the same order as TSBSAMLConsent.
        /// </summary>
        public const int sctUnspecified = 0;
        public const int sctObtained = 1;
        public const int sctPrior = 2;
        public const int sctImplicit = 3;
        public const int sctExplicit = 4;
        public const int sctUnavailable = 5;
        public const int sctInapplicable = 6;

        public const int acctNone = 0;
        public const int acctExact = 1;
        public const int acctMinimum = 2;
        public const int acctMaximum = 3;
        public const int acctBetter = 4;

        /// <summary>
        /// Same numbering as TSBSAMLAuthnContextRefType: 0 unknown, 1 class, 2 decl.
        /// </summary>
        public const int acrtUnknown = 0;
        public const int acrtClass = 1;
        public const int acrtDecl = 2;

        /// <summary>
        /// The short argument is compared against the int constants after widening; any code
        /// outside 0 to 6 matches no case and returns the empty string. Example: ConsentToStr(3)
        /// gives the current-implicit URN.
        /// </summary>
        internal static string ConsentToStr(short C) {
            string R = SBStrUtils.__Global.EmptyString;
            switch(C) {
                case sctUnspecified: R = xmlSAMLConsentUnspecified; break;
                case sctObtained: R = xmlSAMLConsentObtained; break;
                case sctPrior: R = xmlSAMLConsentPrior; break;
                case sctImplicit: R = xmlSAMLConsentImplicit; break;
                case sctExplicit: R = xmlSAMLConsentExplicit; break;
                case sctUnavailable: R = xmlSAMLConsentUnavailable; break;
                case sctInapplicable: R = xmlSAMLConsentInapplicable; break;
            }
            return R;
        }

        /// <summary>
        /// Returns the value of the first ID attribute found, trying ResponseID, then RequestID,
        /// then AssertionID, and reports its name through ActualIDAttrName. Both outputs are reset
        /// to empty first, so a null element or one with none of the three gives two empty strings.
        /// </summary>
        internal static string SubstituteID(TElXMLDOMElement Element, ref string ActualIDAttrName) {
            ActualIDAttrName = "";
            string R = "";
            if (Element == null) {
                return R;
            }
            
            TElXMLDOMNode Node = Element.Attributes.GetNamedItem("ResponseID");
            if (Node == null) {
                Node = Element.Attributes.GetNamedItem("RequestID");
            }
            if (Node == null) {
                Node = Element.Attributes.GetNamedItem("AssertionID");
            }

            // Example: with RequestID="r1" and AssertionID="a1" present and no ResponseID, the
            // result is r1 and ActualIDAttrName becomes RequestID, since RequestID is checked
            // before AssertionID.
            if (Node != null) {
                ActualIDAttrName = (Node as TElXMLDOMAttr).LocalName;
                R = (Node as TElXMLDOMAttr).Value;
            }

            return R;
        }
    }

    /// <summary>
    /// Adds nothing of its own; the same members are reached through the name Unit.
    /// </summary>
    public class Unit: __Global {
    }
}
