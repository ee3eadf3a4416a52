/*
 * Accepts an Extensions element without reading its contents, and declares the comparison enum.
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
    public class TElSAMLExtensionsElement: TElSAMLElement {
        /// <summary>
        /// A null input throws 725003 and a wrong local name throws 725009; the namespace is not
        /// checked. After Clear, only the element reference is kept.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element) {
            if (SBDumper.__Global.Dumper != null) {
                if (SBDumper.__Global.Dumper.Level != TSBDumperLogLevel.dllNone) {
                    if (Element != null) {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLExtensionsElement", "LoadFromXML", "Element: " + Element.InnerXML);
                    }
                }
            }
            if (Element == null) {
                throw new EElSAMLError(725003, "No XML element available.");
            }

            if (Element.LocalName != "Extensions") {
                throw new EElSAMLError(725009, "Invalid XML element.");
            }

            Clear();
            FXMLElement = Element;
        }
    }

    /// <summary>
    /// Ordinals 0 to 4 line up with the acctNone to acctBetter constants in __Global.
    /// </summary>
    internal enum TSBSAMLAuthnContextComparisonType { actNone = 0, actExact, actMinimum, actMaximum, actBetter }
}
