/*
 * Converts two SAML metadata role descriptors, the identity provider single sign-on role and the
 * attribute authority role, to and from XML DOM elements, along with the endpoint elements they
 * hold and the string forms of contact types and key uses. Each descriptor creates its child lists
 * in its constructor and owns them until Destroy. LoadFromXML lets the base class read the shared
 * content first, then selects children by namespace-qualified name and appends one newly loaded
 * object per match. SaveToXML lets the base class build the element, then appends the children in
 * a fixed order. Both directions throw EElSAMLError 725009 when the one required endpoint list is
 * empty.
 */
using System;
using SBCustomCertStorage;
using SBUtils;
using SBConstants;
using SBSymbols;
using SBWinCertStorage;
using SBProgress;
using SBTypes;
using SBProfiles;
using SBClient;
using SBFTPClient;
using SBAlgorithm;
using SBASN1;
using SB68Coding;
using SBMath;
using SBCompoundFile;
using SBMessages;
using SBCertValidation;
using SBCertificate;
using SBAttributes;
using SBPKCS8;
using SBPKCS5;
using SBPKCS12;
using SBPEM;
using SBSPKI;
using SBOCSPResponse;
using SBOCSPCertCache;
using SBOCSPBasicResponse;
using SBOCSPRequest;
using SBOCSPClient;
using SBPGPKeys;
using SBPointCheval;
using SBX509;
using SBXMLConsts;
using SBCertStorageCustom;
using SBMerkleTree;
using SBSharedResource;
using SBHTTPCommon;
using SBWebCrawler;
using SBSecondaryResourceCache;
using SBWebCrawlerCore;
using SBRevocationCommon;
using SBWinCertStorageBase;
using SBLDAPResponse;
using SBLDAPTypes;
using SBLDAPMessages;
using SBLDAPProtocol;
using SBLDAP;
using SBLDAPCommon;
using SBHTTPChallenge;
using SBHTTPNTLM;
using SBTimeValidation;
using SBHTTPSConstants;
using SBHTTPTypes;
using SBHTTPFilters;
using SBHTTPUtils;
using SBHTTPSVersionHandshakeBase;
using SBHTTPSEnhancedRecordParser;
using SBHTTPSEnhancedVersionHandshake;
using SBVersionHandshakeMessages;
using SBHTTPSRecordParser;
using SBHTTPSVersionHandshake;
using SBOID;
using SBHTTPCLient;
using SBHTTPTransport;
using SBCrypto;
using SBPublicKeyAlgorithm;
using SBECCommon;
using SBRSA;
using SBRSACommon;
using SBAlertMessage;
using SBUtilityFunctions;
using SBRecordParser;
using SBHTTPSClient;
using SBRDNUtils;
using SBNameUtils;
using SBDNG;
using SBCertificateMakingBase;
using SBCertificatePointVector;
using SBCertificateVector;
using SBCertificateMaking;
using SBXMLSec;
using SBGeneralNames;
using SBIdentityBase;
using SBIdentityCollection;
using SBSSHConstants;
using SBRIPEMD160;
using SBCRL;
using SBOCSPConstants;
using SBOCSPCommon;
using SBStorageCommon;
using SBXMLCore;
using SBX509CRLHelper;
using SBLDAPStorage;
using SBCAPI;
using SBPDPKCS7;
using SBJWA.Core;
using SBJWA.JWK;
using SBJWA.JWS;
using SBJWA.JWE;
using SBJWA;
using SBMessageImprint;
using SBCertificateMakingMSCertServices;
using SBJWT.Common;
using SBJWT.Verification;
using SBASN1Tree;
using SBXML;
using SBDigestCommon;
using SBStreamedReader;
using SBMessageReceiver;
using SBMIME;
using SBMessageCreator;
using SBBlackbox;
using SBLists;
using SBDigitalSignatureCommon;
using SBXMLDigitalSignature;
using SBXMLD3Common;
using SBXMLKeyInfo;
using SBCAdES;
using SBCAdESCommon;
using SBCAdESVerifier;
using SBMessageDigestCalculator;
using SBCAdESReader;
using SBCAdESSigner;
using SBCMSAttributeTableGenerator;
using SBMessageDigestCalculatorSource;
using SBCMSAttributeTables;
using SBCMSAttributeTableSelector;
using SBSPNEGOCommon;
using SBGSSAPICommon;
using SBGSSAPIContext;
using SBGSSAPINegotiationContext;
using SBCMSCommon;
using SBCMSSigner;
using SBPKIXTimestamping;
using SBPKIXTimestampingCommon;
using SBHash;
using SBPDFPasswordHandlerBase;
using SBPDFRC4CryptoTransform;
using SBPDFAESCryptoTransforms;
using SBPDFStandardCrypto;
using SBPDFCryptoProvider;
using SBPDFCommon;
using SBPDFConsts;
using SBPDFSecurityHandlerBase;
using SBRandom;
using SBCertificateExtensions;
using SBCertificateRequest;
using SBPDFPasswordHandler;
using SBPDFStandardSecurityHandler;
using SBPDFCryptoTransformBase;
using SBPDFAESSecurityHandler;
using SBPDFAESGCMSecurityHandler;
using SBPDFPublicKeySecurityHandler;
using SBPDFCAdESSignatureHandler;
using SBPDFSecurityHandler;
using SBPDFStandardSecurityStamper;
using SBPDFStandardSignatureHandler;
using SBPDFTimestamper;
using SBPDFReader;
using SBPDFSignatureHandler;
using SBPDFAESCryptoProvider;
using SBPDFAESGCMCryptoProvider;
using SBPDFPublicKeyCryptoProvider;
using SBOCSPSigning;
using SBCMS;
using SBOCSPCore;
using SBPDFStandardSecurityUtils;
using SBPDFPublicKeySecurityUtils;
using SBPDFCertTools;
using SBPDFLConsts;
using SBPDFDocument;
using SBPDFLModel;
using SBPDFComponents;
using SBPDFRecipientsSelector;
using SBPDFLGUIHandlersBase;
using SBPDFLGUIHandlers;
using SBX509Crl;
using SBExtendedXMLSig;
using SBJWE;
using SBJWS;
using SBJWT;
using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata
{
    /// <summary>
    /// Identity provider single sign-on role: adds the signed-request flag, three endpoint lists,
    /// attribute profile strings and SAML attributes to what TElSAMLSSODescriptorType already reads
    /// and writes.
    /// </summary>
    public class TElSAMLIDPSSODescriptorElement : TElSAMLSSODescriptorType
    {


        
        /// <summary>
        /// Only reaches the XML when FUseWantAuthnRequestsSigned is true; on its own it has no
        /// effect on SaveToXML.
        /// </summary>
        protected bool FWantAuthnRequestsSigned;
        
        /// <summary>
        /// Records whether the WantAuthnRequestsSigned attribute is present. LoadFromXML sets it
        /// when the attribute exists, and SaveToXML writes the attribute only while it is true, so
        /// a document without the attribute round-trips without it.
        /// </summary>
        protected bool FUseWantAuthnRequestsSigned;
        
        /// <summary>
        /// Holds TElSAMLSingleSignOnServiceElement objects. At least one entry is required:
        /// LoadFromXML throws if none were found, and SaveToXML throws before writing any children.
        /// </summary>
        protected SBLists.ArrayList FSingleSignOnServices;
        
        /// <summary>
        /// Holds TElSAMLNameIDMappingServiceElement objects read from md:NameIDMappingService
        /// children; it may be empty.
        /// </summary>
        protected SBLists.ArrayList FNameIDMappingServices;
        
        /// <summary>
        /// Holds TElSAMLAssertionIDRequestServiceElement objects; it may be empty.
        /// </summary>
        protected SBLists.ArrayList FAssertionIDRequestServices;
        
        /// <summary>
        /// Plain text values, one per md:AttributeProfile child, taken from the element's text
        /// content.
        /// </summary>
        protected SBStringList.TElStringList FAttributeProfiles;
        
        /// <summary>
        /// Holds TElSAMLAttributeElement objects from saml:Attribute children, which use the
        /// assertion namespace rather than the metadata one.
        /// </summary>
        protected SBLists.ArrayList FAttributes;

        /// <summary>
        /// Resets this class's state but keeps the list objects themselves, so the instance can be
        /// loaded again after Clear. Destroy also calls it just before it releases the lists.
        /// </summary>
        private void Cleanup()
        {
            // Both flags go back to false, so after a Clear the signed-request attribute is not
            // written until a caller or a later load sets the flag again.
            FWantAuthnRequestsSigned = false;
            FUseWantAuthnRequestsSigned = false;
            SBXMLSAMLCore.__Global.FreeList(FSingleSignOnServices);
            SBXMLSAMLCore.__Global.FreeList(FNameIDMappingServices);
            SBXMLSAMLCore.__Global.FreeList(FAssertionIDRequestServices);
            SBXMLSAMLCore.__Global.FreeList(FAttributes);
            // The string list is emptied with Clear, while the object lists go through FreeList,
            // which receives the list that holds the child element objects.
            FAttributeProfiles.Clear();
        }

        /// <summary>
        /// Every list is created here and stays assigned until Destroy, so the list properties
        /// never return null during normal use.
        /// </summary>
        public TElSAMLIDPSSODescriptorElement() : base()
        {
            FElementName = "IDPSSODescriptor";
            FUseWantAuthnRequestsSigned = false;
            FUseWantAuthnRequestsSigned = false;
            FSingleSignOnServices = new SBLists.ArrayList();
            FNameIDMappingServices = new SBLists.ArrayList();
            FAssertionIDRequestServices = new SBLists.ArrayList();
            FAttributeProfiles = new SBStringList.TElStringList();
            FAttributes = new SBLists.ArrayList();
        }

        /// <summary>
        /// Releases what the constructor created, then hands over to the base class.
        /// </summary>
        public override void Destroy()
        {
            {
                var withBlock = this;
                // Cleanup has to run first because it calls methods on the lists that are released
                // in the lines after it.
                withBlock.Cleanup();
                // FreeAndNil takes a ref object parameter, and a typed field cannot be passed to
                // it directly. Each field is therefore copied into an object local, passed by ref,
                // and the result is cast back into the field.
                object tmpRef_FSingleSignOnServices = FSingleSignOnServices;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FSingleSignOnServices);
                FSingleSignOnServices = (SBLists.ArrayList)tmpRef_FSingleSignOnServices;
                object tmpRef_FNameIDMappingServices = FNameIDMappingServices;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FNameIDMappingServices);
                FNameIDMappingServices = (SBLists.ArrayList)tmpRef_FNameIDMappingServices;
                object tmpRef_FAssertionIDRequestServices = FAssertionIDRequestServices;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAssertionIDRequestServices);
                FAssertionIDRequestServices = (SBLists.ArrayList)tmpRef_FAssertionIDRequestServices;
                object tmpRef_FAttributeProfiles = FAttributeProfiles;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAttributeProfiles);
                FAttributeProfiles = (SBStringList.TElStringList)tmpRef_FAttributeProfiles;
                object tmpRef_FAttributes = FAttributes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAttributes);
                FAttributes = (SBLists.ArrayList)tmpRef_FAttributes;
                // The element name set in the constructor is released here, before base.Destroy
                // runs.
                SBUtils.__Global.ReleaseString(ref FElementName);
            }
            base.Destroy();
        }

        /// <summary>
        /// Empties this class's lists and flags, then lets the base class reset its own part.
        /// FElementName is left as it is, so the object still serializes as IDPSSODescriptor.
        /// </summary>
        public override void Clear()
        {
            {
                var withBlock = this;
                withBlock.Cleanup();
                base.Clear();
            }
        }

        /// <summary>
        /// Appends to the existing lists and does not reset them, so loading into an instance that
        /// already holds data adds to it; call Clear first to get only the new content. The base
        /// class reads the shared descriptor content before any child of this class is looked at.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode N;
            SBXMLSAMLCore.TElSAMLElement Elem;
            SBXMLCore.TElXMLNamespaceMap NSMap;
            SBXMLCore.TElXMLNodeSet Nodes = default(SBXMLCore.TElXMLNodeSet);
            int I;
            string NS;
            base.LoadFromXML(Element);
            // Picks the namespace for the md prefix. The element's own namespace is used only when
            // it is one of the two metadata URIs; an empty or unrelated namespace falls back to
            // SAML 2.0. For example, an element in the 1.1 metadata namespace has its children
            // searched under 1.1, while one in an unrelated namespace has them searched under 2.0.
            if (Element.NamespaceURI != "")
            {
                if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata"))
                    NS = Element.NamespaceURI;
                else
                    NS = "urn:oasis:names:tc:SAML:2.0:metadata";
            }
            else
                NS = "urn:oasis:names:tc:SAML:2.0:metadata";
            // When the attribute is absent, neither flag is changed here, so both keep whatever
            // value they had before this call.
            N = Element.Attributes.GetNamedItem("WantAuthnRequestsSigned");
            if (N != null)
            {
                FWantAuthnRequestsSigned = SBXMLSAMLCore.__Global.XMLStrToBool((N as SBXMLCore.TElXMLDOMAttr).Value);
                FUseWantAuthnRequestsSigned = true;
            }

            // A fresh namespace map is created for each child kind because the finally block below
            // releases the map together with the node set, whether or not the loop throws.
            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                // Only nodes matching the md-prefixed name under the chosen namespace are
                // returned; a child with the same local name in another namespace is not picked
                // up.
                Nodes = Element.SelectNodes("md:SingleSignOnService", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new TElSAMLSingleSignOnServiceElement();
                        // Each child parses itself; a failure inside it propagates out of
                        // LoadFromXML after the finally block has released the node set and the
                        // map.
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FSingleSignOnServices.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            // Checked right after the sign-on block, so a descriptor without a sign-on service
            // fails before any of the later children are read. The base content and any earlier
            // list entries stay in the object.
            if (FSingleSignOnServices.Count < 1)
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                // Assertion ID request services are read here, before name ID mapping services;
                // this does not affect the result because each list is filled only from its own
                // element name.
                Nodes = Element.SelectNodes("md:AssertionIDRequestService", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new TElSAMLAssertionIDRequestServiceElement();
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FAssertionIDRequestServices.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                Nodes = Element.SelectNodes("md:NameIDMappingService", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new TElSAMLNameIDMappingServiceElement();
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FNameIDMappingServices.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                // Profiles are kept as raw text content; no check is made on the value, and an
                // empty element adds an empty string.
                Nodes = Element.SelectNodes("md:AttributeProfile", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                        FAttributeProfiles.Add((Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement).TextContent);
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                // Attributes are always looked up in the SAML 2.0 assertion namespace, whatever
                // value NS has.
                NSMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
                Nodes = Element.SelectNodes("saml:Attribute", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new SBXMLSAMLCore.TElSAMLAttributeElement();
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FAttributes.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

        }

        /// <summary>
        /// Relies on the base class to create the descriptor element and write the shared content,
        /// then adds this class's attribute and children. Each child is serialized into the same
        /// Document so that it can be appended to Result.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement E;
            int I;
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            // The attribute is written only when the flag is set. A descriptor loaded without the
            // attribute, or built with only WantAuthnRequestsSigned assigned, produces no
            // attribute at all.
            if (FUseWantAuthnRequestsSigned)
            {
                Result.SetAttribute("WantAuthnRequestsSigned", SBXMLSAMLCore.__Global.BoolToXMLStr(FWantAuthnRequestsSigned));
            }

            // Same requirement as on load: serialization stops with error 725009 before any child
            // is appended when the sign-on list is empty.
            if (FSingleSignOnServices.Count < 1)
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            // Children are written in the schema order: sign-on services, name ID mapping
            // services, assertion ID request services, profiles, then attributes. On load the children
            // are looked up by name, so their order in the input does not matter.
            for (I = 0; I <= FSingleSignOnServices.Count - 1; I++)
            {
                E = (FSingleSignOnServices[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            for (I = 0; I <= FNameIDMappingServices.Count - 1; I++)
            {
                E = (FNameIDMappingServices[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            for (I = 0; I <= FAssertionIDRequestServices.Count - 1; I++)
            {
                E = (FAssertionIDRequestServices[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            for (I = 0; I <= FAttributeProfiles.Count - 1; I++)
            {
                // Profiles are always written in the SAML 2.0 metadata namespace, even when the
                // descriptor was loaded from 1.1 metadata.
                E = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AttributeProfile");
                E.TextContent = FAttributeProfiles[I];
                Result.AppendChild(E);
            }

            for (I = 0; I <= FAttributes.Count - 1; I++)
            {
                E = (FAttributes[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            // Tracing runs only when a global dumper exists and its level is not ddlNone; the
            // message carries the serialized XML of the whole element at trace level.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLIDPSSODescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
            return Result;
        }

        /// <summary>
        /// The setter does not change UseWantAuthnRequestsSigned, so setting this alone is not
        /// enough to get the attribute into the output.
        /// </summary>
        public bool WantAuthnRequestsSigned
        {
            get
            {
                return FWantAuthnRequestsSigned;
            }
            set
            {
                FWantAuthnRequestsSigned = value;
            }
        }

        /// <summary>
        /// Controls whether SaveToXML writes WantAuthnRequestsSigned. LoadFromXML turns it on when
        /// the attribute is present, and Cleanup turns it off.
        /// </summary>
        public bool UseWantAuthnRequestsSigned
        {
            get
            {
                return FUseWantAuthnRequestsSigned;
            }
            set
            {
                FUseWantAuthnRequestsSigned = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; callers add or remove entries directly. The list is
        /// owned by this object and released in Destroy, so do not free it from outside. SaveToXML
        /// reads each entry as a TElSAMLElement.
        /// </summary>
        public SBLists.ArrayList SingleSignOnServices
        {
            get
            {
                return FSingleSignOnServices;
            }
        }

        public SBLists.ArrayList NameIDMappingServices
        {
            get
            {
                return FNameIDMappingServices;
            }
        }

        public SBLists.ArrayList AssertionIDRequestServices
        {
            get
            {
                return FAssertionIDRequestServices;
            }
        }

        public SBStringList.TElStringList AttributeProfiles
        {
            get
            {
                return FAttributeProfiles;
            }
        }

        public SBLists.ArrayList Attributes
        {
            get
            {
                return FAttributes;
            }
        }
    }

    

    
    /// <summary>
    /// Endpoint element written as SingleSignOnService; all endpoint reading and writing comes from
    /// TElSAMLEndpointType, and this class only sets the element name.
    /// </summary>
    public class TElSAMLSingleSignOnServiceElement : TElSAMLEndpointType
    {

        public TElSAMLSingleSignOnServiceElement() : base()
        {
            FElementName = "SingleSignOnService";
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    

    
    /// <summary>
    /// Attribute authority role: adds attribute service endpoints, assertion ID request endpoints,
    /// name ID format and profile strings, and SAML attributes on top of the role descriptor base
    /// class.
    /// </summary>
    public class TElSAMLAttributeAuthorityDescriptorElement : TElSAMLRoleDescriptorElement
    {


        
        /// <summary>
        /// Holds TElSAMLAttributeServiceElement objects; at least one is required on both load and
        /// save.
        /// </summary>
        protected SBLists.ArrayList FAttributeServices;
        
        protected SBLists.ArrayList FAssertionIDRequestServices;
        
        /// <summary>
        /// Plain text values of md:NameIDFormat children, written back in the same order.
        /// </summary>
        protected SBStringList.TElStringList FNameIDFormats;
        
        protected SBStringList.TElStringList FAttributeProfiles;
        
        protected SBLists.ArrayList FAttributes;

        /// <summary>
        /// Unlike the identity provider descriptor there are no flags to reset here; only the five
        /// collections are emptied, and the list objects stay usable.
        /// </summary>
        private void Cleanup()
        {
            SBXMLSAMLCore.__Global.FreeList(FAttributeServices);
            SBXMLSAMLCore.__Global.FreeList(FAssertionIDRequestServices);
            FNameIDFormats.Clear();
            FAttributeProfiles.Clear();
            SBXMLSAMLCore.__Global.FreeList(FAttributes);
        }

        /// <summary>
        /// All five collections are created here and kept until Destroy, so the properties always
        /// have a list to return.
        /// </summary>
        public TElSAMLAttributeAuthorityDescriptorElement() : base()
        {
            FElementName = "AttributeAuthorityDescriptor";
            FAttributeServices = new SBLists.ArrayList();
            FAssertionIDRequestServices = new SBLists.ArrayList();
            FNameIDFormats = new SBStringList.TElStringList();
            FAttributeProfiles = new SBStringList.TElStringList();
            FAttributes = new SBLists.ArrayList();
        }

        /// <summary>
        /// Cleanup must run before the lists are released because it calls Clear on the two string
        /// lists; the base class is torn down last.
        /// </summary>
        public override void Destroy()
        {
            {
                var withBlock = this;
                withBlock.Cleanup();
                object tmpRef_FAttributeServices = FAttributeServices;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAttributeServices);
                FAttributeServices = (SBLists.ArrayList)tmpRef_FAttributeServices;
                object tmpRef_FAssertionIDRequestServices = FAssertionIDRequestServices;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAssertionIDRequestServices);
                FAssertionIDRequestServices = (SBLists.ArrayList)tmpRef_FAssertionIDRequestServices;
                object tmpRef_FNameIDFormats = FNameIDFormats;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FNameIDFormats);
                FNameIDFormats = (SBStringList.TElStringList)tmpRef_FNameIDFormats;
                object tmpRef_FAttributeProfiles = FAttributeProfiles;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAttributeProfiles);
                FAttributeProfiles = (SBStringList.TElStringList)tmpRef_FAttributeProfiles;
                object tmpRef_FAttributes = FAttributes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_FAttributes);
                FAttributes = (SBLists.ArrayList)tmpRef_FAttributes;
            }
            base.Destroy();
        }

        /// <summary>
        /// Resets this class's collections and then the base state; the element name set in the
        /// constructor stays.
        /// </summary>
        public override void Clear()
        {
            {
                var withBlock = this;
                withBlock.Cleanup();
                base.Clear();
            }
        }

        /// <summary>
        /// Metadata children are always looked up in the SAML 2.0 metadata namespace, whatever the
        /// element's own namespace is. Children in another namespace are therefore not picked up,
        /// and if that leaves FAttributeServices empty the check after the first block throws. Like
        /// the identity provider version, it appends to the existing lists instead of replacing
        /// them.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            const string NS = "urn:oasis:names:tc:SAML:2.0:metadata";
            // The first namespace map and node set are declared up front; each later block creates
            // a new map because the finally block releases the previous one.
            SBXMLCore.TElXMLNamespaceMap NSMap = new SBXMLCore.TElXMLNamespaceMap();
            SBXMLCore.TElXMLNodeSet Nodes = default(SBXMLCore.TElXMLNodeSet);
            SBXMLSAMLCore.TElSAMLElement Elem;
            int I;
            base.LoadFromXML(Element);
            try
            {
                NSMap.AddNamespace("md", NS);
                Nodes = Element.SelectNodes("md:AttributeService", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new TElSAMLAttributeServiceElement();
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FAttributeServices.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            // Because the lists are appended to, this check passes on a reload without Clear as
            // long as an earlier load left attribute services in the list.
            if (FAttributeServices.Count < 1)
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                Nodes = Element.SelectNodes("md:AssertionIDRequestService", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new TElSAMLAssertionIDRequestServiceElement();
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FAssertionIDRequestServices.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                // Each md:NameIDFormat contributes its text content as one string, so duplicates
                // in the input are kept as duplicates.
                Nodes = Element.SelectNodes("md:NameIDFormat", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                        FNameIDFormats.Add((Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement).TextContent);
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                NSMap.AddNamespace("md", NS);
                Nodes = Element.SelectNodes("md:AttributeProfile", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                        FAttributeProfiles.Add((Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement).TextContent);
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

            NSMap = new SBXMLCore.TElXMLNamespaceMap();
            try
            {
                // The attribute children use the SAML 2.0 assertion namespace, separate from the
                // md prefix used above.
                NSMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
                Nodes = Element.SelectNodes("saml:Attribute", NSMap);
                if (Nodes != null)
                {
                    for (I = 0; I <= Nodes.Count - 1; I++)
                    {
                        Elem = new SBXMLSAMLCore.TElSAMLAttributeElement();
                        Elem.LoadFromXML(Nodes.get_NodeDefault(I) as SBXMLCore.TElXMLDOMElement);
                        FAttributes.Add(Elem);
                    }
                }
            }
            finally
            {
                object tmpRef_Nodes = Nodes;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Nodes);
                Nodes = (SBXMLCore.TElXMLNodeSet)tmpRef_Nodes;
                object tmpRef_NSMap = NSMap;
                SBUtils.__Global.FreeAndNil(ref tmpRef_NSMap);
                NSMap = (SBXMLCore.TElXMLNamespaceMap)tmpRef_NSMap;
            }

        }

        /// <summary>
        /// Builds the element through the base class, then checks the required attribute services
        /// and appends the children: attribute services, assertion ID request services, name ID
        /// formats, attribute profiles, then attributes. Children are serialized into the same
        /// Document so that they can be appended.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement E;
            int I;
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            // Throws before any child is appended if no attribute service is configured.
            if (FAttributeServices.Count < 1)
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            for (I = 0; I <= FAttributeServices.Count - 1; I++)
            {
                E = (FAttributeServices[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            for (I = 0; I <= FAssertionIDRequestServices.Count - 1; I++)
            {
                E = (FAssertionIDRequestServices[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            for (I = 0; I <= FNameIDFormats.Count - 1; I++)
            {
                // Name ID formats are rebuilt as new text elements in the SAML 2.0 metadata
                // namespace, one per stored string, in list order.
                E = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "NameIDFormat");
                E.TextContent = FNameIDFormats[I];
                Result.AppendChild(E);
            }

            for (I = 0; I <= FAttributeProfiles.Count - 1; I++)
            {
                E = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AttributeProfile");
                E.TextContent = FAttributeProfiles[I];
                Result.AppendChild(E);
            }

            for (I = 0; I <= FAttributes.Count - 1; I++)
            {
                E = (FAttributes[I]as SBXMLSAMLCore.TElSAMLElement).SaveToXML(Document);
                Result.AppendChild(E);
            }

            // Same trace pattern as the identity provider descriptor: skipped when no dumper is
            // set or its level is ddlNone.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAttributeAuthorityDescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
            return Result;
        }

        /// <summary>
        /// Returns the owned, live list; entries added here are serialized by SaveToXML, which
        /// reads each one as a TElSAMLElement.
        /// </summary>
        public SBLists.ArrayList AttributeServices
        {
            get
            {
                return FAttributeServices;
            }
        }

        public SBLists.ArrayList AssertionIDRequestServices
        {
            get
            {
                return FAssertionIDRequestServices;
            }
        }

        /// <summary>
        /// Live string list; strings added here become md:NameIDFormat elements on save.
        /// </summary>
        public SBStringList.TElStringList NameIDFormats
        {
            get
            {
                return FNameIDFormats;
            }
        }

        public SBStringList.TElStringList AttributeProfiles
        {
            get
            {
                return FAttributeProfiles;
            }
        }

        public SBLists.ArrayList Attributes
        {
            get
            {
                return FAttributes;
            }
        }
    }

    

    
    /// <summary>
    /// Endpoint element written as AttributeService; the endpoint fields and their XML handling
    /// come from TElSAMLEndpointType.
    /// </summary>
    public class TElSAMLAttributeServiceElement : TElSAMLEndpointType
    {

        public TElSAMLAttributeServiceElement() : base()
        {
            FElementName = "AttributeService";
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

    
    /// <summary>
    /// Module-level constants and the conversions between contact types or key uses and their XML
    /// attribute strings.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// These constants alias the enum members so other code can name them without the enum type
        /// prefix.
        /// </summary>
        public const TSBSAMLMetaRootElementType mretUnknown = TSBSAMLMetaRootElementType.mretUnknown;
        public const TSBSAMLMetaRootElementType mretSingleEntity = TSBSAMLMetaRootElementType.mretSingleEntity;
        public const TSBSAMLMetaRootElementType mretMultipleEntities = TSBSAMLMetaRootElementType.mretMultipleEntities;
        public const TSBSAMLKeyUse skuNone = TSBSAMLKeyUse.skuNone;
        public const TSBSAMLKeyUse skuEncryption = TSBSAMLKeyUse.skuEncryption;
        public const TSBSAMLKeyUse skuSigning = TSBSAMLKeyUse.skuSigning;
        public const TSBSAMLContactType sctTechnical = TSBSAMLContactType.sctTechnical;
        public const TSBSAMLContactType sctSupport = TSBSAMLContactType.sctSupport;
        public const TSBSAMLContactType sctAdministrative = TSBSAMLContactType.sctAdministrative;
        public const TSBSAMLContactType sctBilling = TSBSAMLContactType.sctBilling;
        public const TSBSAMLContactType sctOther = TSBSAMLContactType.sctOther;
        internal const string SWrongEntityIDTypeValue = "md:entityIDType values are limited to 1024 characters length";
        
        /// <summary>
        /// Maps each of the five contact types to its lower-case XML value, for example sctBilling
        /// to "billing". Any value outside the five cases leaves the result at null.
        /// </summary>
        public static string ContactTypeToStr(TSBSAMLContactType T)
        {
            string result = null;
            switch (T)
            {
                case TSBSAMLContactType.sctTechnical:
                    {
                        result = "technical";
                        break;
                    }

                case TSBSAMLContactType.sctSupport:
                    {
                        result = "support";
                        break;
                    }

                case TSBSAMLContactType.sctAdministrative:
                    {
                        result = "administrative";
                        break;
                    }

                case TSBSAMLContactType.sctBilling:
                    {
                        result = "billing";
                        break;
                    }

                case TSBSAMLContactType.sctOther:
                    {
                        result = "other";
                        break;
                    }

            }

            return result;
        }

        
        /// <summary>
        /// Inverse of ContactTypeToStr. Each string is matched through StringEquals against the
        /// five known values, and anything else, for example "sales", throws EElSAMLError 725009
        /// instead of returning a default.
        /// </summary>
        public static TSBSAMLContactType StrToContactType(string S)
        {
            TSBSAMLContactType result;
            if (SBStrUtils.__Global.StringEquals(S, "technical"))
                result = TSBSAMLContactType.sctTechnical;
            else if (SBStrUtils.__Global.StringEquals(S, "support"))
                result = TSBSAMLContactType.sctSupport;
            else if (SBStrUtils.__Global.StringEquals(S, "administrative"))
                result = TSBSAMLContactType.sctAdministrative;
            else if (SBStrUtils.__Global.StringEquals(S, "billing"))
                result = TSBSAMLContactType.sctBilling;
            else if (SBStrUtils.__Global.StringEquals(S, "other"))
                result = TSBSAMLContactType.sctOther;
            else
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            return result;
        }

        /// <summary>
        /// Only encryption and signing have a string form; skuNone and any other value return null,
        /// which the caller can use to leave out the use attribute.
        /// </summary>
        public static string KeyUsageToStr(TSBSAMLKeyUse U)
        {
            string result = null;
            switch (U)
            {
                case TSBSAMLKeyUse.skuEncryption:
                    {
                        result = "encryption";
                        break;
                    }

                case TSBSAMLKeyUse.skuSigning:
                    {
                        result = "signing";
                        break;
                    }

            }

            return result;
        }
        
        /// <summary>
        /// Never returns skuNone: "encryption" and "signing" map to their members, and every other
        /// string throws EElSAMLError 725009, so callers must decide on skuNone themselves before
        /// calling.
        /// </summary>
        public static TSBSAMLKeyUse StrToKeyUsage(string S)
        {
            TSBSAMLKeyUse result;
            if (SBStrUtils.__Global.StringEquals(S, "encryption"))
                result = TSBSAMLKeyUse.skuEncryption;
            else if (SBStrUtils.__Global.StringEquals(S, "signing"))
                result = TSBSAMLKeyUse.skuSigning;
            else
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            return result;
        }
    }

    
    /// <summary>
    /// Empty subclass of __Global, so the same constants and static conversions can also be reached
    /// through the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }
}
