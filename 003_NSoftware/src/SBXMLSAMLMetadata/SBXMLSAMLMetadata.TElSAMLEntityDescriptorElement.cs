/*
 * Reads and writes a SAML metadata EntityDescriptor element. LoadFromXML checks the element and
 * clears earlier state. It then parses any enveloped signature and checks it through the handler.
 * After that it fills the scalar fields from attributes and the child objects from the Extensions,
 * descriptor, Organization, ContactPerson and AdditionalMetadataLocation children. SaveToXML
 * writes the same fields back in that order under the SAML 2.0 metadata namespace and, when Signed
 * is set, passes the result to the handler. Clear and Destroy share Cleanup, but only Destroy
 * frees the four list objects, so Clear can repeat while nothing may be used after Destroy.
 */
using System;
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
    /// <summary>
    /// Each item in the four lists is later read back with as TElSAMLElement and saved, so anything
    /// added through the list properties needs to be such an element object.
    /// </summary>
    public class TElSAMLEntityDescriptorElement : TElSAMLMetadataRootElement {
        /// <summary>
        /// Local name that LoadFromXML requires and SaveToXML writes; only the constructor sets it.
        /// </summary>
        protected string FElementName;

        /// <summary>
        /// Set on load when a Signature child is found; on save, true together with a
        /// TElSAMLSignatureHandler makes SaveToXML call Protect.
        /// </summary>
        protected bool FSigned;

        protected string FID;
        /// <summary>
        /// EmptyDateTime means absent: SaveToXML writes validUntil only when this differs from it.
        /// </summary>
        protected DateTime FValidUntil;
        /// <summary>
        /// Kept as the raw attribute text; it is never parsed.
        /// </summary>
        protected string FCacheDuration;

        /// <summary>
        /// Parsed copy of the Signature child from the last load; Cleanup frees it.
        /// </summary>
        protected TElXMLSignature FSignature;
        
        /// <summary>
        /// Element children of Extensions whose namespace differs from the metadata namespace, each
        /// wrapped in a generic TElSAMLElement.
        /// </summary>
        protected ArrayList FExtensions;
        protected string FEntityID;
        /// <summary>
        /// When this is non-null, the descriptor list is neither filled on load nor written on
        /// save.
        /// </summary>
        protected TElSAMLAffiliationDescriptorElement FAffiliationDescriptor;
        /// <summary>
        /// Role descriptor objects in document order; each one's concrete class follows the child's
        /// local name.
        /// </summary>
        protected ArrayList FDescriptors;
        protected TElSAMLOrganizationElement FOrganization;
        protected ArrayList FContactPersons;
        protected ArrayList FAdditionalMetadataLocations;

        /// <summary>
        /// Resets the scalar fields, frees the signature, affiliation descriptor and organization,
        /// and passes the four lists to FreeList. The
        /// list objects themselves remain until Destroy.
        /// </summary>
        private void Cleanup() {
            SBUtils.__Global.ReleaseString(ref FEntityID);
            SBUtils.__Global.ReleaseString(ref FID);
            FValidUntil = SBUtils.__Global.EmptyDateTime();
            SBUtils.__Global.ReleaseString(ref FCacheDuration);

            object __tmpHolder0 = FSignature;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder0);
            FSignature = (TElXMLSignature)__tmpHolder0;
            __tmpHolder0 = FAffiliationDescriptor;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder0);
            FAffiliationDescriptor = (TElSAMLAffiliationDescriptorElement)__tmpHolder0;
            __tmpHolder0 = FOrganization;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder0);
            FOrganization = (TElSAMLOrganizationElement)__tmpHolder0;

            FSigned = false;

            SBXMLSAMLCore.__Global.FreeList(FExtensions);
            SBXMLSAMLCore.__Global.FreeList(FDescriptors);
            SBXMLSAMLCore.__Global.FreeList(FContactPersons);
            SBXMLSAMLCore.__Global.FreeList(FAdditionalMetadataLocations);
        }

        /// <summary>
        /// Starts every string empty and ValidUntil at EmptyDateTime, so a new instance saves with
        /// just an empty entityID attribute. It also creates the four lists, which Cleanup,
        /// LoadFromXML and SaveToXML use without null checks.
        /// </summary>
        public TElSAMLEntityDescriptorElement() {
            FElementName = "EntityDescriptor";

            FID = SBStrUtils.__Global.EmptyString;
            FEntityID = SBStrUtils.__Global.EmptyString;
            FValidUntil = SBUtils.__Global.EmptyDateTime();
            FCacheDuration = SBStrUtils.__Global.EmptyString;

            FSignature = null;

            FExtensions = new ArrayList();
            FDescriptors = new ArrayList();
            FContactPersons = new ArrayList();
            FAdditionalMetadataLocations = new ArrayList();
        }

        /// <summary>
        /// Cleanup must run before the lists are freed, because it passes those same list objects
        /// to FreeList.
        /// </summary>
        public override void Destroy() {
            this.Cleanup();

            SBUtils.__Global.ReleaseString(ref FElementName);

            object __tmpHolder1 = FExtensions;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder1);
            FExtensions = (ArrayList)__tmpHolder1;
            __tmpHolder1 = FDescriptors;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder1);
            FDescriptors = (ArrayList)__tmpHolder1;
            __tmpHolder1 = FContactPersons;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder1);
            FContactPersons = (ArrayList)__tmpHolder1;
            __tmpHolder1 = FAdditionalMetadataLocations;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder1);
            FAdditionalMetadataLocations = (ArrayList)__tmpHolder1;
            
            base.Destroy();
        }

        /// <summary>
        /// Releases loaded values but keeps the list objects, so the instance can be loaded again;
        /// LoadFromXML calls this itself before reading.
        /// </summary>
        public override void Clear() {
            this.Cleanup();

            base.Clear();
        }

        /// <summary>
        /// A null element throws 725003 and a different local name throws 725009, both before any
        /// state is cleared, so a rejected call leaves the previous contents in place.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element) {
            if (SBDumper.__Global.Dumper != null) {
                if (SBDumper.__Global.Dumper.Level != TSBDumperLogLevel.dllNone) {
                    if (Element != null) {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntityDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
                    }
                }
            }
            if (Element == null) {
                throw new EElSAMLError(725003, "No XML element available.");
            }

            if (Element.LocalName != FElementName) {
                throw new EElSAMLError(725009, "Invalid XML element.");
            }

            // Old values are released only once the element has passed the checks; FXMLElement is
            // assigned after Clear so it refers to the element just accepted.
            Clear();
            FXMLElement = Element;

            // Child lookups use the element's own namespace when it is SAML 2.0 or 1.1 metadata,
            // and SAML 2.0 for an empty or any other namespace. Example: an element in the 1.1
            // namespace looks for Extensions in 1.1, while an unqualified one looks in 2.0.
            string NSURI = "";
            if (Element.NamespaceURI != "") {
                if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata")) {
                    NSURI = Element.NamespaceURI;
                }
                else {
                    NSURI = "urn:oasis:names:tc:SAML:2.0:metadata";
                }
            }
            else {
                NSURI = "urn:oasis:names:tc:SAML:2.0:metadata";
            }

            TElXMLDOMNode Child;
            // The signature is located by the XML-DSig namespace, independent of NSURI.
            TElXMLDOMElement SigEl = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
            if (SigEl != null) {
                FSigned = true;

                FSignature = new TElXMLSignature();
                FSignature.LoadFromXML(SigEl);

                // Checking happens only when the handler is a TElSAMLSignatureHandler; with no
                // handler or another handler type the signature is parsed but not checked. A false
                // result from Unprotect throws.
                if (FHandler != null && FHandler is TElSAMLSignatureHandler && !FHandler.Unprotect(Element.OwnerDocument, Element, out SigEl)) {
                    throw new EElSAMLError("Element signature is invalid");
                }
            }

            // entityID is the one required attribute: without it loading stops with 725009, after
            // the signature step has already run.
            TElXMLDOMNode Node = Element.Attributes.GetNamedItem("entityID");
            if (Node != null) {
                FEntityID = (Node as TElXMLDOMAttr).Value;
            }
            else {
                throw new EElSAMLError(725009, "Invalid XML element.");
            }

            // validUntil, cacheDuration and ID are optional; when one is absent its field keeps
            // the value Cleanup left.
            Node = Element.Attributes.GetNamedItem("validUntil");
            if (Node != null) {
                FValidUntil = SBXMLUtils.__Global.XMLStringToDateTime((Node as TElXMLDOMAttr).Value);
            }

            Node = Element.Attributes.GetNamedItem("cacheDuration");
            if (Node != null) {
                FCacheDuration = (Node as TElXMLDOMAttr).Value;
            }

            Node = Element.Attributes.GetNamedItem("ID");
            if (Node != null) {
                FID = (Node as TElXMLDOMAttr).Value;
            }

            // Only element children of Extensions in a namespace other than NSURI are kept; text
            // nodes and metadata-namespace elements are skipped.
            TElXMLDOMElement ExtEl = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", NSURI);
            if (ExtEl != null) {
                Child = ExtEl.FirstChild;
                while (Child != null) {
                    if (Child is TElXMLDOMElement) {
                        if (Child.NamespaceURI != NSURI) {
                            TElSAMLElement SAMLExtension = new TElSAMLElement();
                            SAMLExtension.LoadFromXML(Child as TElXMLDOMElement);

                            FExtensions.Add(SAMLExtension);
                        }
                    }
                    Child = Child.NextSibling;
                }
            }

            // An AffiliationDescriptor child makes the descriptor scan below not run at all.
            TElXMLDOMElement AffilEl = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "AffiliationDescriptor", NSURI);
            if (AffilEl != null) {
                FAffiliationDescriptor = new TElSAMLAffiliationDescriptorElement();
                FAffiliationDescriptor.LoadFromXML(AffilEl);
            }
            else {
                // A child counts here when it is in the 2.0 or 1.1 metadata namespace or has none,
                // whatever NSURI is. Six local names each map to one descriptor class, and any
                // other name is ignored.
                Child = Element.FirstChild;
                while (Child != null) {
                    if (Child is TElXMLDOMElement && (Child.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:metadata" || Child.NamespaceURI == "urn:oasis:names:tc:SAML:1.1:metadata" || Child.NamespaceURI == "")) {
                        TElSAMLElement SAMLDescriptor;
                        if (Child.LocalName == "RoleDescriptor") {
                            SAMLDescriptor = new TElSAMLRoleDescriptorElement();
                            SAMLDescriptor.LoadFromXML(Child as TElXMLDOMElement);

                            FDescriptors.Add(SAMLDescriptor);
                        }
                        else if (Child.LocalName == "IDPSSODescriptor") {
                            SAMLDescriptor = new TElSAMLIDPSSODescriptorElement();
                            SAMLDescriptor.LoadFromXML(Child as TElXMLDOMElement);

                            FDescriptors.Add(SAMLDescriptor);
                        }
                        else if (Child.LocalName == "SPSSODescriptor") {
                            SAMLDescriptor = new TElSAMLSPSSODescriptorElement();
                            SAMLDescriptor.LoadFromXML(Child as TElXMLDOMElement);

                            FDescriptors.Add(SAMLDescriptor);
                        }
                        else if (Child.LocalName == "AuthnAuthorityDescriptor") {
                            SAMLDescriptor = new TElSAMLAuthnAuthorityDescriptorElement();
                            SAMLDescriptor.LoadFromXML(Child as TElXMLDOMElement);

                            FDescriptors.Add(SAMLDescriptor);
                        }
                        else if (Child.LocalName == "AttributeAuthorityDescriptor") {
                            SAMLDescriptor = new TElSAMLAttributeAuthorityDescriptorElement();
                            SAMLDescriptor.LoadFromXML(Child as TElXMLDOMElement);

                            FDescriptors.Add(SAMLDescriptor);
                        }
                        else if (Child.LocalName == "PDPDescriptor") {
                            SAMLDescriptor = new TElSAMLPDPDescriptorElement();
                            SAMLDescriptor.LoadFromXML(Child as TElXMLDOMElement);

                            FDescriptors.Add(SAMLDescriptor);
                        }
                    }

                    Child = Child.NextSibling;
                }
            }

            TElXMLDOMElement OrgEl = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Organization", NSURI);
            if (OrgEl != null) {
                FOrganization = new TElSAMLOrganizationElement();
                FOrganization.LoadFromXML(OrgEl);
            }

            // The prefix md is bound to NSURI, so only ContactPerson elements in that namespace
            // match. With a count of 0, T is -1 and the loop body never runs.
            TElXMLNamespaceMap NSMap = new TElXMLNamespaceMap();
            TElXMLNodeSet NodeSet = null;
            try {
                NSMap.AddNamespace("md", NSURI);
                NodeSet = Element.SelectNodes("md:ContactPerson", NSMap);
                if (NodeSet != null) {
                    int T = (int)(NodeSet.Count - 1);
                    for (int i = 0; i <= T; i++) {
                        TElSAMLContactPersonElement SAMLContactPerson = new TElSAMLContactPersonElement();
                        SAMLContactPerson.LoadFromXML(NodeSet[i] as TElXMLDOMElement);

                        FContactPersons.Add(SAMLContactPerson);
                    }
                }
            }
            finally {
                // The node set and namespace map are freed here even when a child's LoadFromXML
                // throws.
                object __tmpHolder2 = NodeSet;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder2);
                NodeSet = (TElXMLNodeSet)__tmpHolder2;
                __tmpHolder2 = NSMap;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder2);
                NSMap = (TElXMLNamespaceMap)__tmpHolder2;
            }

            // A new namespace map is needed because the previous one was freed in the finally
            // block above.
            NSMap = new TElXMLNamespaceMap();
            try {
                NSMap.AddNamespace("md", NSURI);
                NodeSet = Element.SelectNodes("md:AdditionalMetadataLocation", NSMap);
                if (NodeSet != null) {
                    int T = (int)(NodeSet.Count - 1);
                    for (int i = 0; i <= T; i++) {
                        TElSAMLAdditionalMetadataLocationElement SAMLMetadataLocation = new TElSAMLAdditionalMetadataLocationElement();
                        SAMLMetadataLocation.LoadFromXML(NodeSet[i] as TElXMLDOMElement);

                        FAdditionalMetadataLocations.Add(SAMLMetadataLocation);
                    }
                }
            }
            finally {
                object __tmpHolder3 = NodeSet;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder3);
                NodeSet = (TElXMLNodeSet)__tmpHolder3;
                __tmpHolder3 = NSMap;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder3);
                NSMap = (TElXMLNamespaceMap)__tmpHolder3;
            }
        }

        /// <summary>
        /// The element is always created in the SAML 2.0 metadata namespace, even if it was loaded
        /// from 1.1, and entityID is always written, empty or not.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
            if (SBDumper.__Global.Dumper != null) {
                if (SBDumper.__Global.Dumper.Level != TSBDumperLogLevel.dllNone) {
                    if (Document != null) {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntityDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
                    }
                }
            }
            TElXMLDOMElement R = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName);
            R.SetAttribute("entityID", FEntityID);

            // validUntil takes precedence: cacheDuration is written only when ValidUntil equals
            // EmptyDateTime. Example: with both set, the output has validUntil and no
            // cacheDuration.
            if (!SBUtils.__Global.DateTimeEquals(FValidUntil, SBUtils.__Global.EmptyDateTime())) {
                R.SetAttribute("validUntil", SBXMLSAMLCore.__Global.DateTimeToString(FValidUntil));
            }
            else if (FCacheDuration != null && FCacheDuration.Length > 0) {
                R.SetAttribute("cacheDuration", FCacheDuration);
            }

            if (FID != null && FID.Length > 0) {
                R.SetAttribute("ID", FID);
            }

            TElXMLDOMElement Child, ChildElem;
            // The Extensions wrapper appears only when at least one extension exists, and each
            // extension is saved inside it.
            if (FExtensions.Count > 0) {
                Child = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions");
                R.AppendChild(Child);

                int T = (int)(FExtensions.Count - 1);
                for (int i = 0; i <= T; i++) {
                    ChildElem = (FExtensions[i] as TElSAMLElement).SaveToXML(Document);
                    Child.AppendChild(ChildElem);
                }
            }

            // Matches loading: an affiliation descriptor replaces every role descriptor in the
            // output.
            if (FAffiliationDescriptor != null) {
                Child = FAffiliationDescriptor.SaveToXML(Document);
                R.AppendChild(Child);
            }
            else {
                int T = (int)(FDescriptors.Count - 1);
                for (int i = 0; i <= T; i++) {
                    Child = (FDescriptors[i] as TElSAMLElement).SaveToXML(Document);
                    R.AppendChild(Child);
                }
            }

            if (FOrganization != null) {
                Child = FOrganization.SaveToXML(Document);
                R.AppendChild(Child);
            }

            // Contact persons and then metadata locations come last, giving the order Extensions,
            // descriptors, Organization, ContactPerson, AdditionalMetadataLocation.
            int T1 = (int)(FContactPersons.Count - 1);
            for (int i = 0; i <= T1; i++) {
                Child = (FContactPersons[i] as TElSAMLElement).SaveToXML(Document);
                R.AppendChild(Child);
            }

            T1 = (int)(FAdditionalMetadataLocations.Count - 1);
            for (int i = 0; i <= T1; i++) {
                Child = (FAdditionalMetadataLocations[i] as TElSAMLElement).SaveToXML(Document);
                R.AppendChild(Child);
            }

            // Protect runs only after all children are appended. Without Signed set and a
            // TElSAMLSignatureHandler it is not called at all.
            if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler) {
                FHandler.Protect(Document, R);
            }
            if (SBDumper.__Global.Dumper != null) {
                if (SBDumper.__Global.Dumper.Level != TSBDumperLogLevel.dllNone) {
                    if (R != null) {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntityDescriptorElement", "SaveToXML", "Result: " + R.InnerXML);
                    }
                }
            }

            return R;
        }

        /// <summary>
        /// Setting this is what asks SaveToXML to call Protect; loading sets it when a Signature
        /// child exists and Cleanup resets it.
        /// </summary>
        public bool Signed {
            get { return FSigned; }
            set { FSigned = value; }
        }

        public string ID {
            get { return FID; }
            set { FID = value; }
        }

        /// <summary>
        /// Assigning EmptyDateTime leaves validUntil out on save and lets cacheDuration be written.
        /// </summary>
        public System.DateTime ValidUntil {
            get { return FValidUntil; }
            set { FValidUntil = value; }
        }

        public string CacheDuration {
            get { return FCacheDuration; }
            set { FCacheDuration = value; }
        }

        /// <summary>
        /// Read-only; holds the last loaded signature, and SaveToXML does not read it.
        /// </summary>
        public TElXMLSignature Signature {
            get { return FSignature; }
        }

        /// <summary>
        /// The list object itself is returned, so callers add and remove items in place.
        /// </summary>
        public ArrayList Extensions {
            get { return FExtensions; }
        }

        public string EntityID {
            get { return FEntityID; }
            set { FEntityID = value; }
        }

        /// <summary>
        /// A non-null value makes SaveToXML skip Descriptors entirely.
        /// </summary>
        public TElSAMLAffiliationDescriptorElement AffiliationDescriptor {
            get { return FAffiliationDescriptor; }
            set { FAffiliationDescriptor = value; }
        }

        public ArrayList Descriptors {
            get { return FDescriptors; }
        }

        public TElSAMLOrganizationElement Organization {
            get { return FOrganization; }
            set { FOrganization = value; }
        }

        public ArrayList ContactPersons {
            get { return FContactPersons; }
        }

        public ArrayList AdditionalMetadataLocations {
            get { return FAdditionalMetadataLocations; }
        }
    }
}
