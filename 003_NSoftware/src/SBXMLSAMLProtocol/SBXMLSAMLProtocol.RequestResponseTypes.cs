/*
 * Represents SAML protocol requests and responses as objects that are read from and written to an
 * XML DOM. TElSAMLRequestAbstractType handles the attributes and children shared by all requests,
 * and TElSAMLStatusResponseType does the same for all responses. In both, LoadFromXML checks the
 * root name, resets the object through the virtual Clear, and then fills fields from attributes
 * and child elements. SaveToXML builds a new SAML 2.0 protocol element from those fields.
 * TElSAMLManageNameIDRequestElement lets the base load or save first, then handles its own
 * children, and calls DoAfterSave last so the signature handler gets the finished element. Child
 * objects stored in fields are owned by the instance and freed by Cleanup on Clear and Destroy.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBDumper;
using SBXMLCore;
using SBXMLSig;
using SBXMLSAMLCore;
namespace SBXMLSAMLProtocol
{
    /// <summary>
    /// A request carrying one identifier, either a NameID or an EncryptedID, plus one change
    /// instruction. On load, the first of NewID, NewEncryptedID or Terminate that is found is used
    /// and the rest are not read. On save, every instruction that is set is written.
    /// </summary>
    public class TElSAMLManageNameIDRequestElement : TElSAMLRequestAbstractType
    {
        /// <summary>
        /// After loading this holds either a TElSAMLNameIDElement or a TElSAMLEncryptedIDElement.
        /// SaveToXML uses it without a null check, so it must be set before saving.
        /// </summary>
        protected TElSAMLID FNameID;
        
        /// <summary>
        /// An empty string means there is no NewID. LoadFromXML's final check and SaveToXML both
        /// compare against EmptyString, which is why the constructor sets it to that value.
        /// </summary>
        protected string FNewID;
        
        protected TElSAMLEncryptedElement FNewEncryptedID;
        
        /// <summary>
        /// Written as a child only when non-null; it is loaded as a plain TElSAMLElement.
        /// </summary>
        protected TElSAMLElement FTerminate;
        
        /// <summary>
        /// Frees the three owned child objects, leaving their fields null, and releases NewID. Each
        /// object goes through a local object variable because FreeAndNil takes an object by
        /// reference; the result is then cast back to the field type.
        /// </summary>
        private void Cleanup()
        {
            object Item = FNameID;
            SBUtils.__Global.FreeAndNil(ref Item);
            FNameID = (TElSAMLID)Item;
            Item = FNewEncryptedID;
            SBUtils.__Global.FreeAndNil(ref Item);
            FNewEncryptedID = (TElSAMLEncryptedElement)Item;
            Item = FTerminate;
            SBUtils.__Global.FreeAndNil(ref Item);
            FTerminate = (TElSAMLElement)Item;
            SBUtils.__Global.ReleaseString(ref FNewID);
        }
        
        /// <summary>
        /// The base constructor runs first and leaves FElementName unset. Here it is given the name
        /// that LoadFromXML checks and SaveToXML writes.
        /// </summary>
        public TElSAMLManageNameIDRequestElement() : base()
        {
            FElementName = "ManageNameIDRequest";
            this.FNewID = SBStrUtils.__Global.EmptyString;
        }
        
        /// <summary>
        /// Frees this class's children first, then lets the base free the shared request fields.
        /// </summary>
        public override void Destroy()
        {
            this.Cleanup();
            base.Destroy();
        }
        
        /// <summary>
        /// Clear is virtual, so the Clear() call inside the base LoadFromXML lands here. This
        /// class's fields are therefore reset before either base or derived loading fills them.
        /// </summary>
        public override void Clear()
        {
            this.Cleanup();
            base.Clear();
        }

        /// <summary>
        /// The base validates the root name and reads the common attributes and children first.
        /// This method then reads the identifier from the SAML 2.0 assertion namespace and the
        /// instruction from the SAML 2.0 protocol namespace.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLDOMElement el;
            base.LoadFromXML(Element);
            // NameID is tried first. EncryptedID is looked for only when there is no NameID child.
            el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
            if ((((object)el) != null))
            {
                NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                NameID.LoadFromXML(el);
            }
            else
            {
                el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
                if ((((object)el) != null))
                {
                    NameID = new SBXMLSAMLCore.TElSAMLEncryptedIDElement();
                    NameID.LoadFromXML(el);
                }
            }

            // Neither identifier form was found, so the element is rejected with the same code
            // used for a wrong root name.
            if ((((object)NameID) == null))
            {
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            }

            // el doubles as a found flag: a non-null result here skips the NewEncryptedID and
            // Terminate lookups below.
            el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NewID", "urn:oasis:names:tc:SAML:2.0:protocol");
            if ((((object)el) != null))
            {
                NewID = el.TextContent;
            }

            // el is null here only when there was no NewID child. For example, a request with both
            // NewID and Terminate children loads only NewID.
            if ((((object)el) == null))
            {
                el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NewEncryptedID", "urn:oasis:names:tc:SAML:2.0:protocol");
                if ((((object)el) != null))
                {
                    NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
                    NewEncryptedID.LoadFromXML(el);
                }
            }

            // Reached with el null only if neither NewID nor NewEncryptedID was present.
            if ((((object)el) == null))
            {
                el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Terminate", "urn:oasis:names:tc:SAML:2.0:protocol");
                if ((((object)el) != null))
                {
                    Terminate = new SBXMLSAMLCore.TElSAMLElement();
                    Terminate.LoadFromXML(el);
                }
            }

            // Rejects the request when no instruction was loaded. A NewID child with empty text
            // also ends up here: el was non-null, so the other two lookups were skipped, yet
            // FNewID is empty.
            if ((FNewID == SBStrUtils.__Global.EmptyString) && (FNewEncryptedID == null) && (FTerminate == null))
            {
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            }

        }
        
        /// <summary>
        /// The base builds the root with the common attributes, Issuer and Extensions. This method
        /// then appends NameID, followed by each instruction that is set, in the order NewID,
        /// NewEncryptedID, Terminate.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement el;
            TElXMLDOMElement Res;
            Res = base.SaveToXML(Document, Formatter);
            el = FNameID.SaveToXML(Document, Formatter);
            Res.AppendChild(el);
            // NewID is built here as a plain text element rather than by a child object, and only
            // when it is non-empty.
            if ((FNewID != SBStrUtils.__Global.EmptyString))
            {
                el = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "NewID");
                el.TextContent = FNewID;
                Res.AppendChild(el);
            }

            if ((FNewEncryptedID != null))
            {
                el = FNewEncryptedID.SaveToXML(Document, Formatter);
                Res.AppendChild(el);
            }

            if ((FTerminate != null))
            {
                el = FTerminate.SaveToXML(Document, Formatter);
                Res.AppendChild(el);
            }

            // Runs only after every child has been appended, so the signature handler's Protect
            // gets the complete element. The base SaveToXML does not call it.
            this.DoAfterSave(Document, Res);
            // Trace output of the finished element is produced only when a dumper exists and its
            // level is not ddlNone.
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Res != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLManageNameIDRequestElement", "SaveToXML", "Result: " + Res.InnerXML);
            }

            return Res;
        }
        
        /// <summary>
        /// This setter and the ones below store the reference without freeing the previous value.
        /// Whatever is stored when Clear or Destroy runs is freed by Cleanup, so an assigned object
        /// becomes owned by this request.
        /// </summary>
        public TElSAMLID NameID
        {
            get
            {
                return FNameID;
            }
            set
            {
                FNameID = value;
            }
        }
        
        public string NewID
        {
            get
            {
                return FNewID;
            }
            set
            {
                FNewID = value;
            }
        }
        
        public TElSAMLEncryptedElement NewEncryptedID
        {
            get
            {
                return FNewEncryptedID;
            }
            set
            {
                FNewEncryptedID = value;
            }
        }
        
        public TElSAMLElement Terminate
        {
            get
            {
                return FTerminate;
            }
            set
            {
                FTerminate = value;
            }
        }
    }
    
    /// <summary>
    /// Shared part of every request element: the ID, Version, IssueInstant, Destination and Consent
    /// attributes, and the Issuer, Signature and Extensions children. Subclasses set FElementName
    /// in their constructors and add their own children around the base LoadFromXML and SaveToXML.
    /// </summary>
    public class TElSAMLRequestAbstractType : TElSAMLElement
    {
        /// <summary>
        /// The local name the root must have when loading and the name created when saving. This
        /// class never assigns it, so each subclass constructor must.
        /// </summary>
        protected string FElementName;
        
        /// <summary>
        /// Set to true when a Signature child is loaded. It decides whether DoAfterSave calls the
        /// handler's Protect.
        /// </summary>
        protected bool FSigned;
        
        protected string FID;
        
        protected string FVersion;
        
        /// <summary>
        /// This constructor leaves it at the DateTime default. SaveToXML always writes it, so an
        /// unset value is written as that default.
        /// </summary>
        protected DateTime FIssueInstant;
        
        protected string FDestination;
        
        protected string FConsent;
        
        /// <summary>
        /// Owned child objects. Cleanup frees them, so they are null after Clear.
        /// </summary>
        protected TElSAMLIssuerElement FIssuer;
        
        protected TElXMLSignature FSignature;
        
        protected TElSAMLExtensionsElement FExtensions;
        
        /// <summary>
        /// Releases the string fields and frees the owned children. FElementName is left alone here
        /// and released only in Destroy, so an object can still be loaded or saved after Clear.
        /// </summary>
        private void Cleanup()
        {
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FVersion);
            SBUtils.__Global.ReleaseString(ref FDestination);
            SBUtils.__Global.ReleaseString(ref FConsent);
            object Item = FIssuer;
            SBUtils.__Global.FreeAndNil(ref Item);
            FIssuer = (TElSAMLIssuerElement)Item;
            Item = FSignature;
            SBUtils.__Global.FreeAndNil(ref Item);
            FSignature = (TElXMLSignature)Item;
            Item = FExtensions;
            SBUtils.__Global.FreeAndNil(ref Item);
            FExtensions = (TElSAMLExtensionsElement)Item;
            FSigned = false;
        }
        
        /// <summary>
        /// Calls Protect on the finished element only when the message is marked signed and the
        /// inherited handler is a TElSAMLSignatureHandler. Any other handler is not called.
        /// </summary>
        protected void DoAfterSave(TElXMLDOMDocument Document, TElXMLDOMElement Res)
        {
            if (((FSigned) && (FHandler != null)) && (FHandler is TElSAMLSignatureHandler))
            {
                FHandler.Protect(Document, Res);
            }
        }
        
        /// <summary>
        /// A new ID is generated for each instance, and Version starts as 2.0. LoadFromXML replaces
        /// both when the XML carries them.
        /// </summary>
        public TElSAMLRequestAbstractType() : base()
        {
            FVersion = "2.0";
            this.FConsent = SBStrUtils.__Global.EmptyString;
            this.FDestination = SBStrUtils.__Global.EmptyString;
            this.FSigned = false;
            FID = SBXMLSAMLCore.__Global.GenerateID();
        }
        
        /// <summary>
        /// FElementName is released only here, after Cleanup, because Clear must leave it intact.
        /// </summary>
        public override void Destroy()
        {
            this.Cleanup();
            SBUtils.__Global.ReleaseString(ref FElementName);
            base.Destroy();
        }
        
        /// <summary>
        /// Picks a concrete request class from the local name of the document's root, ignoring its
        /// namespace. For example, a root named LogoutRequest yields a new
        /// TElSAMLLogoutRequestElement. The instance comes back empty, so the caller still has to
        /// pass the root to LoadFromXML. An unknown name returns null instead of throwing, and
        /// DocumentElement is dereferenced without a null check.
        /// </summary>
        public static TElSAMLRequestAbstractType GetInstance(TElXMLDOMDocument Doc)
        {
            TElSAMLRequestAbstractType Result;
            TElXMLDOMElement El;
            El = Doc.DocumentElement;
            if (El.LocalName == "AssertionIDRequest")
            {
                Result = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
            }
            else
            {
                if (El.LocalName == "SubjectQuery")
                {
                    Result = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();
                }
                else
                {
                    if (El.LocalName == "AuthnQuery")
                    {
                        Result = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
                    }
                    else
                    {
                        if (El.LocalName == "AttributeQuery")
                        {
                            Result = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();
                        }
                        else
                        {
                            if (El.LocalName == "AuthzDecisionQuery")
                            {
                                Result = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
                            }
                            else
                            {
                                if (El.LocalName == "AuthnRequest")
                                {
                                    Result = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
                                }
                                else
                                {
                                    if (El.LocalName == "ManageNameIDRequest")
                                    {
                                        Result = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
                                    }
                                    else
                                    {
                                        if (El.LocalName == "LogoutRequest")
                                        {
                                            Result = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
                                        }
                                        else
                                        {
                                            if (El.LocalName == "NameIDMappingRequest")
                                            {
                                                Result = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
                                            }
                                            else
                                            {
                                                if (El.LocalName == "ArtifactResolve")
                                                {
                                                    Result = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
                                                }
                                                else
                                                {
                                                    Result = null;
                                                }

                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                }

            }

            return Result;
        }
        
        public override void Clear()
        {
            this.Cleanup();
            base.Clear();
        }

        /// <summary>
        /// Validates and clears, then reads attributes and children. Elements in the SAML 1.0 and
        /// 1.1 protocol namespaces relax the ID and Version rules; every other namespace, SAML 2.0
        /// included, needs both.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            // The element is logged only when it is non-null; a null element is then reported by
            // the check below.
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestAbstractType", "LoadFromXML", "Element: " + Element.InnerXML);
            }

            // A null element gets its own error code, separate from the one for a wrong root name.
            if ((((object)Element) == null))
            {
                throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
            }

            // Only the local name is compared; the namespace is not checked here.
            if ((Element.LocalName != FElementName))
            {
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            }

            // Clear runs after both checks, so a rejected element leaves the current contents
            // untouched. Because Clear is virtual, subclass fields are reset here as well.
            Clear();
            FXMLElement = Element;
            TElXMLDOMNode Attr;
            TElXMLDOMElement El;
            // Stays empty unless SubstituteID writes to it for a SAML 1.x element. It is later
            // passed to the signature handler as IDAttrName.
            string IDRefAttrName = "";
            Attr = Element.Attributes.GetNamedItem("ID");
            if ((((object)Attr) != null))
            {
                FID = ((TElXMLDOMAttr)(Attr)).Value;
            }
            else
            {
                // A SAML 1.x message without an ID attribute gets its ID from SubstituteID, which
                // also receives IDRefAttrName by reference.
                if ((Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.1:protocol") || (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:protocol"))
                {
                    FID = SBXMLSAMLProtocol.__Global.SubstituteID(Element, ref IDRefAttrName);
                }
                else
                {
                    throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
                }

            }

            Attr = Element.Attributes.GetNamedItem("Version");
            if ((((object)Attr) != null))
            {
                FVersion = ((TElXMLDOMAttr)(Attr)).Value;
            }
            else
            {
                // Version may be missing only in the SAML 1.x namespaces; a missing Version
                // elsewhere is an error.
                if ((Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.1:protocol") && (Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.0:protocol"))
                {
                    throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
                }

            }

            // IssueInstant is required in every namespace and is parsed with XMLStringToDateTime.
            Attr = Element.Attributes.GetNamedItem("IssueInstant");
            if ((((object)Attr) != null))
            {
                FIssueInstant = SBXMLUtils.__Global.XMLStringToDateTime(((TElXMLDOMAttr)(Attr)).Value);
            }
            else
            {
                throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
            }

            // Destination and Consent are optional. When they are absent the fields are not
            // assigned, and SaveToXML omits them if empty.
            Attr = Element.Attributes.GetNamedItem("Destination");
            if ((((object)Attr) != null))
            {
                FDestination = ((TElXMLDOMAttr)(Attr)).Value;
            }

            Attr = Element.Attributes.GetNamedItem("Consent");
            if ((((object)Attr) != null))
            {
                FConsent = ((TElXMLDOMAttr)(Attr)).Value;
            }

            // Issuer is looked up only in the SAML 2.0 assertion namespace.
            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
            if ((((object)El) != null))
            {
                FIssuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
                Issuer.LoadFromXML(El);
            }

            // A Signature child marks the message signed, so a later save through DoAfterSave
            // protects it again, and is kept as a parsed TElXMLSignature. IDAttrName is set before
            // Unprotect so the handler is configured when it runs. The element returned through El
            // is not used, because El is reassigned by the Extensions lookup.
            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
            if ((((object)El) != null))
            {
                FSigned = true;
                FSignature = new TElXMLSignature();
                Signature.LoadFromXML(El);
                if ((FHandler != null) && (FHandler is TElSAMLSignatureHandler))
                {
                    ((TElSAMLSignatureHandler)(FHandler)).IDAttrName = IDRefAttrName;
                    FHandler.Unprotect(Element.OwnerDocument, Element, out El);
                }

            }

            // Extensions is looked up only in the SAML 2.0 protocol namespace.
            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");
            if ((((object)El) != null))
            {
                FExtensions = new SBXMLSAMLProtocol.TElSAMLExtensionsElement();
                Extensions.LoadFromXML(El);
            }

        }

        /// <summary>
        /// Always creates the root in the SAML 2.0 protocol namespace under FElementName, even for
        /// objects loaded from SAML 1.x. ID, Version and IssueInstant are always written;
        /// Destination and Consent only when non-empty. Children are appended as Issuer, then
        /// Extensions. No Signature child is written here.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement El;
            TElXMLDOMElement Res;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestAbstractType", "SaveToXML", "Document: " + Document.InnerXML);
            }

            Res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", FElementName);
            // Declares on the root the prefix that the SAML namespace map holds for the assertion
            // namespace, as an xmlns: attribute.
            Res.SetAttributeNS("", "xmlns:" + SBXMLSAMLCore.__Global.GetSAMLNSMap().FindPrefix("urn:oasis:names:tc:SAML:2.0:assertion"), "urn:oasis:names:tc:SAML:2.0:assertion");
            Res.SetAttribute("ID", FID);
            Res.SetAttribute("Version", FVersion);
            Res.SetAttribute("IssueInstant", SBXMLSAMLCore.__Global.DateTimeToString(FIssueInstant));
            if ((FDestination != SBStrUtils.__Global.EmptyString))
            {
                Res.SetAttribute("Destination", FDestination);
            }

            if ((FConsent != SBStrUtils.__Global.EmptyString))
            {
                Res.SetAttribute("Consent", FConsent);
            }

            if ((FIssuer != null))
            {
                El = FIssuer.SaveToXML(Document, Formatter);
                Res.AppendChild(El);
            }

            if ((FExtensions != null))
            {
                El = FExtensions.SaveToXML(Document, Formatter);
                Res.AppendChild(El);
            }

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Res != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestAbstractType", "SaveToXML", "Result: " + Res.InnerXML);
            }

            return Res;
        }
        
        public string ElementName
        {
            get
            {
                return FElementName;
            }
            set
            {
                FElementName = value;
            }
        }
        
        /// <summary>
        /// Setting this to true before saving is what makes a subclass's DoAfterSave call the
        /// handler's Protect.
        /// </summary>
        public bool Signed
        {
            get
            {
                return FSigned;
            }
            set
            {
                FSigned = value;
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
        
        public string Version
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }
        
        public DateTime IssueInstant
        {
            get
            {
                return FIssueInstant;
            }
            set
            {
                FIssueInstant = value;
            }
        }
        
        public string Destination
        {
            get
            {
                return FDestination;
            }
            set
            {
                FDestination = value;
            }
        }
        
        public string Consent
        {
            get
            {
                return FConsent;
            }
            set
            {
                FConsent = value;
            }
        }
        
        public TElSAMLIssuerElement Issuer
        {
            get
            {
                return FIssuer;
            }
            set
            {
                FIssuer = value;
            }
        }
        
        /// <summary>
        /// Read-only. A signature object is created only by LoadFromXML and freed by Cleanup.
        /// </summary>
        public TElXMLSignature Signature
        {
            get
            {
                return FSignature;
            }
        }
        
        public TElSAMLExtensionsElement Extensions
        {
            get
            {
                return FExtensions;
            }
            set
            {
                FExtensions = value;
            }
        }
    }
    
    /// <summary>
    /// Shared part of every status response: the same attributes and children as a request, plus
    /// InResponseTo and a required Status child. Loading fails without Status, and saving always
    /// writes it.
    /// </summary>
    public class TElSAMLStatusResponseType : TElSAMLElement
    {
        protected string FElementName;
        
        protected bool FSigned;
        
        protected string FID;
        
        protected string FInResponseTo;
        
        protected string FVersion;
        
        protected DateTime FIssueInstant;
        
        protected string FDestination;
        
        protected string FConsent;
        
        protected TElSAMLIssuerElement FIssuer;
        
        protected TElXMLSignature FSignature;
        
        protected TElSAMLExtensionsElement FExtensions;
        
        protected TElSAMLStatusElement FStatus;
        
        /// <summary>
        /// Local names of the children this base handles, in the order Issuer, Signature,
        /// Extensions, Status. The constructor sets them once and Cleanup leaves them alone.
        /// </summary>
        protected string[] FBaseElementNames;
        
        /// <summary>
        /// Unlike the request Cleanup, this one does not release Version; that happens only in
        /// Destroy. Consent is reset to EmptyString after release, so SaveToXML's emptiness check
        /// skips it.
        /// </summary>
        private void Cleanup()
        {
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FInResponseTo);
            SBUtils.__Global.ReleaseString(ref FDestination);
            SBUtils.__Global.ReleaseString(ref FConsent);
            object Item = FIssuer;
            SBUtils.__Global.FreeAndNil(ref Item);
            FIssuer = (TElSAMLIssuerElement)Item;
            Item = FSignature;
            SBUtils.__Global.FreeAndNil(ref Item);
            FSignature = (TElXMLSignature)Item;
            Item = FExtensions;
            SBUtils.__Global.FreeAndNil(ref Item);
            FExtensions = (TElSAMLExtensionsElement)Item;
            Item = FStatus;
            SBUtils.__Global.FreeAndNil(ref Item);
            FStatus = (TElSAMLStatusElement)Item;
            FConsent = SBStrUtils.__Global.EmptyString;
            FSigned = false;
        }
        
        protected void DoAfterSave(TElXMLDOMDocument Document, TElXMLDOMElement Res)
        {
            if (((FSigned) && (FHandler != null)) && (FHandler is TElSAMLSignatureHandler))
            {
                FHandler.Protect(Document, Res);
            }
        }
        
        /// <summary>
        /// Unlike requests, IssueInstant defaults to the current UTC time and no ID is generated
        /// here. FID stays unassigned until LoadFromXML or the ID property sets it.
        /// </summary>
        public TElSAMLStatusResponseType() : base()
        {
            FVersion = "2.0";
            this.FSigned = false;
            FIssueInstant = SBUtils.__Global.UTCNow();
            this.FConsent = SBStrUtils.__Global.EmptyString;
            this.FInResponseTo = SBStrUtils.__Global.EmptyString;
            this.FDestination = SBStrUtils.__Global.EmptyString;
            SBUtils.__Global.SetLength(ref FBaseElementNames, 4);
            FBaseElementNames[0] = "Issuer";
            FBaseElementNames[1] = "Signature";
            FBaseElementNames[2] = "Extensions";
            FBaseElementNames[3] = "Status";
        }
        
        public override void Destroy()
        {
            this.Cleanup();
            SBUtils.__Global.ReleaseString(ref FVersion);
            base.Destroy();
        }
        
        public override void Clear()
        {
            this.Cleanup();
            base.Clear();
        }
        
        /// <summary>
        /// Maps a response element name to a new empty instance; for example, LogoutResponse yields
        /// a TElSAMLLogoutResponseElement. Any other name throws, whereas the request factory
        /// GetInstance returns null. The name is logged at debug level first.
        /// </summary>
        public static TElSAMLStatusResponseType CreateByName(string Name)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "CreateByName", "Name: " + Name);
            }

            TElSAMLStatusResponseType Result;
            if (SBStrUtils.__Global.StringEquals(Name, "Response"))
            {
                Result = new TElSAMLResponseElement();
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(Name, "LogoutResponse"))
                {
                    Result = new TElSAMLLogoutResponseElement();
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(Name, "ArtifactResponse"))
                    {
                        Result = new TElSAMLArtifactResponseElement();
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(Name, "ManageNameIDResponse"))
                        {
                            Result = new TElSAMLManageNameIDResponseElement();
                        }
                        else
                        {
                            if (SBStrUtils.__Global.StringEquals(Name, "NameIDMappingResponse"))
                            {
                                Result = new TElSAMLNameIDMappingResponseElement();
                            }
                            else
                            {
                                throw new SBXMLSAMLCore.EElSAMLError("Wrong response name");
                            }

                        }

                    }

                }

            }

            return Result;
        }
        
        /// <summary>
        /// Maps a request object to the response class that answers it. The six query and
        /// authentication request types all give TElSAMLResponseElement, so their order among
        /// themselves cannot change the result. Logout, artifact resolve, manage-NameID and
        /// NameID-mapping requests each get their own response type. A null or unlisted request
        /// fails every is test and throws.
        /// </summary>
        public static TElSAMLStatusResponseType CreateByRequest(TElSAMLRequestAbstractType Req)
        {
            TElSAMLStatusResponseType Result;
            if (Req is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)
            {
                Result = new TElSAMLResponseElement();
            }
            else
            {
                if (Req is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)
                {
                    Result = new TElSAMLResponseElement();
                }
                else
                {
                    if (Req is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)
                    {
                        Result = new TElSAMLResponseElement();
                    }
                    else
                    {
                        if (Req is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)
                        {
                            Result = new TElSAMLResponseElement();
                        }
                        else
                        {
                            if (Req is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
                            {
                                Result = new TElSAMLResponseElement();
                            }
                            else
                            {
                                if (Req is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
                                {
                                    Result = new TElSAMLResponseElement();
                                }
                                else
                                {
                                    if (Req is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
                                    {
                                        Result = new TElSAMLLogoutResponseElement();
                                    }
                                    else
                                    {
                                        if (Req is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
                                        {
                                            Result = new TElSAMLArtifactResponseElement();
                                        }
                                        else
                                        {
                                            if (Req is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)
                                            {
                                                Result = new TElSAMLManageNameIDResponseElement();
                                            }
                                            else
                                            {
                                                if (Req is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)
                                                {
                                                    Result = new TElSAMLNameIDMappingResponseElement();
                                                }
                                                else
                                                {
                                                    throw new SBXMLSAMLCore.EElSAMLError("Wrong request type");
                                                }

                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                }

            }

            return Result;
        }

        /// <summary>
        /// Follows the same steps and namespace rules as the request LoadFromXML, plus the optional
        /// InResponseTo attribute and the required Status child.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "LoadFromXML", "Element: " + Element.InnerXML);
            }

            if ((((object)Element) == null))
            {
                throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
            }

            // Only the local name is compared. Clear runs after this check, so a wrong root leaves
            // the current contents untouched.
            if ((Element.LocalName != FElementName))
            {
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            }

            Clear();
            FXMLElement = Element;
            TElXMLDOMNode Attr;
            TElXMLDOMElement El;
            string IDRefAttrName = "";
            Attr = Element.Attributes.GetNamedItem("ID");
            if ((((object)Attr) != null))
            {
                FID = ((TElXMLDOMAttr)(Attr)).Value;
            }
            else
            {
                if ((Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.1:protocol") || (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:protocol"))
                {
                    // For SAML 1.x without an ID attribute, SubstituteID supplies the ID and may
                    // write IDRefAttrName, which later configures the signature handler.
                    FID = SBXMLSAMLProtocol.__Global.SubstituteID(Element, ref IDRefAttrName);
                }
                else
                {
                    throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
                }

            }

            // InResponseTo is optional in every namespace. When it is absent the field is not
            // assigned, and SaveToXML writes it only if non-empty.
            Attr = Element.Attributes.GetNamedItem("InResponseTo");
            if ((((object)Attr) != null))
            {
                FInResponseTo = ((TElXMLDOMAttr)(Attr)).Value;
            }

            Attr = Element.Attributes.GetNamedItem("Version");
            if ((((object)Attr) != null))
            {
                FVersion = ((TElXMLDOMAttr)(Attr)).Value;
            }
            else
            {
                if ((Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.1:protocol") && (Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.0:protocol"))
                {
                    throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
                }

            }

            Attr = Element.Attributes.GetNamedItem("IssueInstant");
            if ((((object)Attr) != null))
            {
                FIssueInstant = SBXMLUtils.__Global.XMLStringToDateTime(((TElXMLDOMAttr)(Attr)).Value);
            }
            else
            {
                throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
            }

            Attr = Element.Attributes.GetNamedItem("Destination");
            if ((((object)Attr) != null))
            {
                FDestination = ((TElXMLDOMAttr)(Attr)).Value;
            }

            Attr = Element.Attributes.GetNamedItem("Consent");
            if ((((object)Attr) != null))
            {
                FConsent = ((TElXMLDOMAttr)(Attr)).Value;
            }

            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
            if ((((object)El) != null))
            {
                FIssuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
                Issuer.LoadFromXML(El);
            }

            // As for requests, a Signature child marks the response signed, and the handler gets
            // IDAttrName before Unprotect runs. El is then reassigned by the Extensions lookup.
            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
            if ((((object)El) != null))
            {
                FSigned = true;
                FSignature = new TElXMLSignature();
                Signature.LoadFromXML(El);
                if ((FHandler != null) && (FHandler is TElSAMLSignatureHandler))
                {
                    ((TElSAMLSignatureHandler)(FHandler)).IDAttrName = IDRefAttrName;
                    FHandler.Unprotect(Element.OwnerDocument, Element, out El);
                }

            }

            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");
            if ((((object)El) != null))
            {
                FExtensions = new SBXMLSAMLProtocol.TElSAMLExtensionsElement();
                Extensions.LoadFromXML(El);
            }

            // Status is searched in the SAML 2.0, then 1.1, then 1.0 protocol namespace, and the
            // first match is loaded. Unlike Issuer and Extensions, it is accepted from SAML 1.x
            // namespaces. A response with none of them is rejected.
            El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Status", "urn:oasis:names:tc:SAML:2.0:protocol");
            if ((((object)El) == null))
            {
                El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Status", "urn:oasis:names:tc:SAML:1.1:protocol");
            }

            if ((((object)El) == null))
            {
                El = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Status", "urn:oasis:names:tc:SAML:1.0:protocol");
            }

            if ((((object)El) != null))
            {
                FStatus = new SBXMLSAMLProtocol.TElSAMLStatusElement();
                Status.LoadFromXML(El);
            }
            else
            {
                throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
            }

        }

        /// <summary>
        /// Writes the root in the SAML 2.0 protocol namespace. ID, Version and IssueInstant are
        /// always set; InResponseTo, Destination and Consent are added only when non-empty.
        /// Children follow in the order Issuer, Extensions, Status. Unlike the request base, no
        /// assertion namespace declaration is added to the root.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement El;
            TElXMLDOMElement Res;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "SaveToXML", "Document: " + Document.InnerXML);
            }

            Res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", FElementName);
            Res.SetAttribute("ID", FID);
            Res.SetAttribute("Version", FVersion);
            Res.SetAttribute("IssueInstant", SBXMLSAMLCore.__Global.DateTimeToString(FIssueInstant));
            if ((FInResponseTo != SBStrUtils.__Global.EmptyString))
            {
                Res.SetAttribute("InResponseTo", FInResponseTo);
            }

            if ((FDestination != SBStrUtils.__Global.EmptyString))
            {
                Res.SetAttribute("Destination", FDestination);
            }

            if ((FConsent != SBStrUtils.__Global.EmptyString))
            {
                Res.SetAttribute("Consent", FConsent);
            }

            if ((FIssuer != null))
            {
                El = FIssuer.SaveToXML(Document, Formatter);
                Res.AppendChild(El);
            }

            if ((FExtensions != null))
            {
                El = FExtensions.SaveToXML(Document, Formatter);
                Res.AppendChild(El);
            }

            // Status is written unconditionally, so FStatus must be set before saving; a cleared
            // response has none.
            El = FStatus.SaveToXML(Document, Formatter);
            Res.AppendChild(El);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Res != null))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusResponseType", "SaveToXML", "Result: " + Res.InnerXML);
            }

            return Res;
        }
        
        public string ElementName
        {
            get
            {
                return FElementName;
            }
            set
            {
                FElementName = value;
            }
        }
        
        public bool Signed
        {
            get
            {
                return FSigned;
            }
            set
            {
                FSigned = value;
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
        
        public string InResponseTo
        {
            get
            {
                return FInResponseTo;
            }
            set
            {
                FInResponseTo = value;
            }
        }
        
        public string Version
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }
        
        public DateTime IssueInstant
        {
            get
            {
                return FIssueInstant;
            }
            set
            {
                FIssueInstant = value;
            }
        }
        
        public string Destination
        {
            get
            {
                return FDestination;
            }
            set
            {
                FDestination = value;
            }
        }
        
        public string Consent
        {
            get
            {
                return FConsent;
            }
            set
            {
                FConsent = value;
            }
        }
        
        /// <summary>
        /// As with the other object properties, assigning does not free the previous value, and
        /// whatever is stored when Clear or Destroy runs is freed by Cleanup.
        /// </summary>
        public TElSAMLIssuerElement Issuer
        {
            get
            {
                return FIssuer;
            }
            set
            {
                FIssuer = value;
            }
        }
        
        public TElXMLSignature Signature
        {
            get
            {
                return FSignature;
            }
        }
        
        public TElSAMLExtensionsElement Extensions
        {
            get
            {
                return FExtensions;
            }
            set
            {
                FExtensions = value;
            }
        }
        
        /// <summary>
        /// The Status stored here is the one SaveToXML writes unconditionally. A replaced value is
        /// not freed; only the current one is freed by Cleanup.
        /// </summary>
        public TElSAMLStatusElement Status
        {
            get
            {
                return FStatus;
            }
            set
            {
                FStatus = value;
            }
        }
    }
}
