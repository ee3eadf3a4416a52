/*
 * Maps three SAML 2.0 metadata elements (RequestedAttribute, Organization and SPSSODescriptor)
 * between XML DOM elements and object fields, in both directions. Each class resets its own state
 * in a private Cleanup, which both Clear and Destroy call before their base versions; Destroy then
 * frees any lists the object owns. LoadFromXML checks the incoming element, resets the object and
 * fills fields from attributes and child elements. SaveToXML builds a new element in the metadata
 * namespace and returns it to the caller, who attaches it. When the global dumper is present and
 * its level is not ddlNone, both directions write trace output of the XML involved.
 */
using System;


using SBUtils;
using SBConstants;
using SBXMLTypes;
using SBTypes;
using SBXMLDefs;
using SBXMLSAMLDefs;
using SBXMLCore;
using SBXMLSAMLCore;
using SBLDAPUtils;
using SBBinaryTreeUtils;
using SBLists;
using SBSharedResource;
using SBEKUtils;

namespace SBXMLSAMLMetadata
{
// TElSAMLRequestedAttributeElement
public class TElSAMLRequestedAttributeElement : TElSAMLAttributeType
{
    /// <summary>
    /// FUseIsRequired records whether isRequired was present on load and decides whether SaveToXML
    /// writes it. This lets an absent attribute be told apart from an explicit false, since
    /// FIsRequired alone is false in both cases.
    /// </summary>
    protected bool FIsRequired;
    protected bool FUseIsRequired;
    protected string FName;
    protected string FFriendlyName;
    protected string FNameFormat;

    /// <summary>
    /// Shared reset step for Destroy and Clear: both flags go back to false and the three strings
    /// are handed to ReleaseString. LoadFromXML relies on this through Clear so that values from an
    /// earlier load do not survive.
    /// </summary>
    private void Cleanup()
    {
        this.FIsRequired = false;
        this.FUseIsRequired = false;
        SBUtils.__Global.ReleaseString(ref this.FName);
        SBUtils.__Global.ReleaseString(ref this.FFriendlyName);
        SBUtils.__Global.ReleaseString(ref this.FNameFormat);
    }

    /// <summary>
    /// A new instance has isRequired unset and all three names empty, so saving it right away
    /// yields a bare RequestedAttribute element with no attributes from this class.
    /// </summary>
    public TElSAMLRequestedAttributeElement()
        : base()
    {
        this.FIsRequired = false;
        this.FUseIsRequired = false;
        this.FName = SBStrUtils.__Global.EmptyString;
        this.FFriendlyName = SBStrUtils.__Global.EmptyString;
        this.FNameFormat = SBStrUtils.__Global.EmptyString;
    }
    public override void Destroy()
    {
        TElSAMLRequestedAttributeElement _this = this;
        _this.Cleanup();
        base.Destroy();
    }
    public override void Clear()
    {
        TElSAMLRequestedAttributeElement _this = this;
        _this.Cleanup();
        base.Clear();
    }
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
        // Trace output is skipped when Element is null, so InnerXML is never read on a null
        // element; the null check that throws comes right after.
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRequestedAttributeElement", "LoadFromXML", "Element: " + Element.InnerXML);

        if (Element == null)
            throw new EElSAMLError(725003, "No XML element available.");
        // Only the local name is compared, so a RequestedAttribute element in any namespace is
        // accepted here.
        if (Element.LocalName != "RequestedAttribute")
            throw new EElSAMLError(725009, "Invalid XML element.");

        // Clear runs before the element is stored and the attributes are read. Any attribute
        // missing from this element then leaves whatever Cleanup set, not a value from a previous
        // load.
        this.Clear();
        this.FXMLElement = Element;

        // Every attribute is optional. For isRequired, the text goes through XMLStrToBool and
        // FUseIsRequired is set to true, so a later save writes the attribute back even when its
        // value is false.
        TElXMLDOMNode Node = Element.Attributes.GetNamedItem("isRequired");
        if (Node != null)
        {
            this.FIsRequired = SBXMLSAMLCore.__Global.XMLStrToBool(((TElXMLDOMAttr)(Node)).Value);
            this.FUseIsRequired = true;
        }

        Node = Element.Attributes.GetNamedItem("Name");
        if (Node != null)
            this.FName = ((TElXMLDOMAttr)(Node)).Value;

        Node = Element.Attributes.GetNamedItem("FriendlyName");
        if (Node != null)
            this.FFriendlyName = ((TElXMLDOMAttr)(Node)).Value;

        Node = Element.Attributes.GetNamedItem("NameFormat");
        if (Node != null)
            this.FNameFormat = ((TElXMLDOMAttr)(Node)).Value;

    }
    /// <summary>
    /// Formatter is not used in this class. The result is a fresh element created through
    /// CreateElementNS. In this file, parents attach such results with AppendChild.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRequestedAttributeElement", "SaveToXML", "Document: " + Document.InnerXML);

        TElXMLDOMElement Result;
        Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "RequestedAttribute");
        if (this.FUseIsRequired)
            Result.SetAttribute("isRequired", SBXMLSAMLCore.__Global.BoolToXMLStr(this.FIsRequired));

        // Null and empty strings are treated alike and produce no attribute. An attribute loaded
        // with an empty value is therefore dropped on save.
        if ((this.FName != null ? this.FName.Length : 0) > 0)
            Result.SetAttribute("Name", this.FName);

        if ((this.FFriendlyName != null ? this.FFriendlyName.Length : 0) > 0)
            Result.SetAttribute("FriendlyName", this.FFriendlyName);

        if ((this.FNameFormat != null ? this.FNameFormat.Length : 0) > 0)
            Result.SetAttribute("NameFormat", this.FNameFormat);

        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Result != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRequestedAttributeElement", "SaveToXML", "Result: " + Result.InnerXML);

        return Result;
    }
    /// <summary>
    /// The setter does not touch UseIsRequired. Setting IsRequired = true while UseIsRequired stays
    /// false still writes no isRequired attribute.
    /// </summary>
    public bool IsRequired
    {
        get { return this.FIsRequired; }
        set { this.FIsRequired = value; }
    }

    public bool UseIsRequired
    {
        get { return this.FUseIsRequired; }
        set { this.FUseIsRequired = value; }
    }

    public string Name
    {
        get { return this.FName; }
        set { this.FName = value; }
    }

    public string FriendlyName
    {
        get { return this.FFriendlyName; }
        set { this.FFriendlyName = value; }
    }

    public string NameFormat
    {
        get { return this.FNameFormat; }
        set { this.FNameFormat = value; }
    }
}
}

namespace SBXMLSAMLMetadata
{
// TElSAMLOrganizationElement
public class TElSAMLOrganizationElement : TElSAMLElement
{

    /// <summary>
    /// Extensions holds plain TElSAMLElement wrappers for non-metadata children of the Extensions
    /// tag. The other three lists hold the specific name, display-name and URL element objects.
    /// SaveToXML casts every item to TElSAMLElement.
    /// </summary>
    protected ArrayList FExtensions;
    protected ArrayList FOrganizationNames;
    protected ArrayList FOrganizationDisplayNames;
    protected ArrayList FOrganizationURLs;

    /// <summary>
    /// Each list is passed to FreeList but the list objects themselves are kept. LoadFromXML adds
    /// to them right after Clear, so they must stay usable; only Destroy frees them.
    /// </summary>
    private void Cleanup()
    {
        SBXMLSAMLCore.__Global.FreeList(this.FExtensions);

        SBXMLSAMLCore.__Global.FreeList(this.FOrganizationNames);

        SBXMLSAMLCore.__Global.FreeList(this.FOrganizationDisplayNames);

        SBXMLSAMLCore.__Global.FreeList(this.FOrganizationURLs);

    }

    public TElSAMLOrganizationElement()
        : base()
    {
        this.FExtensions = new ArrayList();
        this.FOrganizationNames = new ArrayList();

        this.FOrganizationDisplayNames = new ArrayList();

        this.FOrganizationURLs = new ArrayList();

    }
    /// <summary>
    /// Cleanup runs first, then each list is freed through an object-typed temporary, because
    /// FreeAndNil takes an object by reference. The result is cast back into the field.
    /// base.Destroy runs last, after all owned lists are gone.
    /// </summary>
    public override void Destroy()
    {
        TElSAMLOrganizationElement _this = this;
        _this.Cleanup();
        {
            object __tmp53 = this.FExtensions;
            SBUtils.__Global.FreeAndNil(ref __tmp53);
            this.FExtensions = (ArrayList)__tmp53;
            __tmp53 = this.FOrganizationNames;
            SBUtils.__Global.FreeAndNil(ref __tmp53);
            this.FOrganizationNames = (ArrayList)__tmp53;
            __tmp53 = this.FOrganizationDisplayNames;
            SBUtils.__Global.FreeAndNil(ref __tmp53);
            this.FOrganizationDisplayNames = (ArrayList)__tmp53;
            __tmp53 = this.FOrganizationURLs;
            SBUtils.__Global.FreeAndNil(ref __tmp53);
            this.FOrganizationURLs = (ArrayList)__tmp53;
            base.Destroy();
        }
    }
    public override void Clear()
    {
        TElSAMLOrganizationElement _this = this;
        _this.Cleanup();
        base.Clear();
    }
    /// <summary>
    /// Loading order is Extensions, then OrganizationName, then OrganizationDisplayName, then
    /// OrganizationURL. Each of the last three must yield at least one item, and each is checked
    /// right after its own pass.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLOrganizationElement", "LoadFromXML", "Element: " + Element.InnerXML);

        if (Element == null)
            throw new EElSAMLError(725003, "No XML element available.");
        if (Element.LocalName != "Organization")
            throw new EElSAMLError(725009, "Invalid XML element. (Organization tag expected)");

        this.Clear();
        this.FXMLElement = Element;

        int I;
        // Only the Extensions child that SamlFindChildElement returns is scanned. Its direct
        // element children outside the metadata namespace are each wrapped in a TElSAMLElement,
        // while text nodes and metadata-namespace elements are skipped.
        TElXMLDOMElement ExtensionsTag = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");

        TElXMLDOMNode CurrentNode;
        TElSAMLElement SAMLElement;

        if (ExtensionsTag != null)
        {
            for (CurrentNode = ExtensionsTag.FirstChild; CurrentNode != null; CurrentNode = CurrentNode.NextSibling)
            {
                if ( (CurrentNode is TElXMLDOMElement) && (CurrentNode.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata") )
                {
                    SAMLElement = new TElSAMLElement();
                    SAMLElement.LoadFromXML((TElXMLDOMElement)(CurrentNode));
                    this.FExtensions.Add(SAMLElement);
                }
            }
        }

        // Each query gets a fresh namespace map binding the prefix md to the metadata namespace.
        // Both the map and the returned node set are freed in finally blocks, even if a child
        // LoadFromXML throws.
        TElXMLNamespaceMap Map = new TElXMLNamespaceMap();
        try
        {

            Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");

            // The relative path md:OrganizationName selects matching children of Element in
            // document order. A null result is tolerated and leaves the list empty, so the count
            // check below reports it.
            TElXMLNodeSet OrganizationNodes = Element.SelectNodes("md:OrganizationName", Map);
            try
            {
                if (OrganizationNodes != null)
                    for (I = 0; I <= OrganizationNodes.Count - 1; I++)
                    {
                        SAMLElement = new TElSAMLOrganizationNameElement();

                        SAMLElement.LoadFromXML((TElXMLDOMElement)(OrganizationNodes.get_NodeDefault(I)));
                        this.FOrganizationNames.Add(SAMLElement);
                    }
            }
            finally
            {
                {
                    object __tmp56 = OrganizationNodes;
                    SBUtils.__Global.FreeAndNil(ref __tmp56);
                    OrganizationNodes = (TElXMLNodeSet)__tmp56;
                }
            }
        }
        finally
        {
            {
                object __tmp55 = Map;

                SBUtils.__Global.FreeAndNil(ref __tmp55);
                Map = (TElXMLNamespaceMap)__tmp55;
            }
        }
        // Items already loaded stay in their lists when this throws. For example, an Organization
        // with two names, one display name and no URL fills FOrganizationNames with 2 and
        // FOrganizationDisplayNames with 1, then fails at the URL check.
        if (this.FOrganizationNames.Count < 1)

            throw new EElSAMLError(725009, "Invalid XML element. (OrganizationNames is empty)");

        Map = new TElXMLNamespaceMap();
        try
        {

            Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");

            TElXMLNodeSet OrganizationDisplayNameNodes = Element.SelectNodes("md:OrganizationDisplayName", Map);
            try
            {
                if (OrganizationDisplayNameNodes != null)
                    for (I = 0; I <= OrganizationDisplayNameNodes.Count - 1; I++)
                    {
                        SAMLElement = new TElSAMLOrganizationDisplayNameElement();

                        SAMLElement.LoadFromXML((TElXMLDOMElement)(OrganizationDisplayNameNodes.get_NodeDefault(I)));

                        this.FOrganizationDisplayNames.Add(SAMLElement);

                    }
            }
            finally
            {
                {
                    object __tmp60 = OrganizationDisplayNameNodes;
                    SBUtils.__Global.FreeAndNil(ref __tmp60);
                    OrganizationDisplayNameNodes = (TElXMLNodeSet)__tmp60;
                }
            }
        }
        finally
        {
            {
                object __tmp57 = Map;

                SBUtils.__Global.FreeAndNil(ref __tmp57);
                Map = (TElXMLNamespaceMap)__tmp57;
            }
        }
        if (this.FOrganizationDisplayNames.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element. (OrganizationDisplayNames is empty)");

        Map = new TElXMLNamespaceMap();
        try
        {

            Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");

            TElXMLNodeSet OrganizationURLNodes = Element.SelectNodes("md:OrganizationURL", Map);
            try
            {
                if (OrganizationURLNodes != null)
                    for (I = 0; I <= OrganizationURLNodes.Count - 1; I++)
                    {
                        SAMLElement = new TElSAMLOrganizationURLElement();

                        SAMLElement.LoadFromXML((TElXMLDOMElement)(OrganizationURLNodes.get_NodeDefault(I)));

                        this.FOrganizationURLs.Add(SAMLElement);

                    }
            }
            finally
            {
                {
                    object __tmp64 = OrganizationURLNodes;
                    SBUtils.__Global.FreeAndNil(ref __tmp64);
                    OrganizationURLNodes = (TElXMLNodeSet)__tmp64;
                }
            }
        }
        finally
        {
            {
                object __tmp61 = Map;

                SBUtils.__Global.FreeAndNil(ref __tmp61);
                Map = (TElXMLNamespaceMap)__tmp61;
            }
        }
        if (this.FOrganizationURLs.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element. (OrganizationURLs is empty)");
    }
    /// <summary>
    /// Children are written in a fixed order: Extensions, names, display names, URLs. The
    /// Extensions wrapper is created only when at least one extension exists. Child elements are
    /// saved with the Document-only SaveToXML call, so Formatter is not passed down.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLOrganizationElement", "SaveToXML", "Document: " + Document.InnerXML);

        TElXMLDOMElement Result, ExtensionsTag, Element;
        int I;

        Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Organization");

        if (this.FExtensions.Count > 0)
        {
            ExtensionsTag = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions");
            Result.AppendChild(ExtensionsTag);
            for (I = 0; I <= this.FExtensions.Count - 1; I++)
            {
                // Items must be TElSAMLElement or derived, or this cast throws. That matters
                // because the Extensions list is exposed through a public getter.
                Element = ((TElSAMLElement)(this.FExtensions[I])).SaveToXML(Document);
                ExtensionsTag.AppendChild(Element);
            }
        }
        // An empty required list throws after Result has been created and partly filled. The
        // caller gets no element back in that case.
        if (this.FOrganizationNames.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element. (OrganizationNames)");
        for (I = 0; I <= this.FOrganizationNames.Count - 1; I++)
        {
            Element = ((TElSAMLElement)(this.FOrganizationNames[I])).SaveToXML(Document);
            Result.AppendChild(Element);
        }

        if (this.FOrganizationDisplayNames.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element. (OrganizationDisplayNames)");
        for (I = 0; I <= this.FOrganizationDisplayNames.Count - 1; I++)
        {
            Element = ((TElSAMLElement)(this.FOrganizationDisplayNames[I])).SaveToXML(Document);
            Result.AppendChild(Element);
        }
        if (this.FOrganizationURLs.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element. (OrganizationURLs)");
        for (I = 0; I <= this.FOrganizationURLs.Count - 1; I++)
        {
            Element = ((TElSAMLElement)(this.FOrganizationURLs[I])).SaveToXML(Document);
            Result.AppendChild(Element);
        }


        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Result != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLOrganizationElement", "SaveToXML", "Result: " + Result.InnerXML);

        return Result;
    }
    /// <summary>
    /// These getters hand out the live lists with no setter. Callers add or remove items directly,
    /// and those changes show up in the next SaveToXML.
    /// </summary>
    public ArrayList Extensions
    {
        get { return this.FExtensions; }
    }

    public ArrayList OrganizationNames
    {
        get { return this.FOrganizationNames; }

    }
    public ArrayList OrganizationDisplayNames
    {
        get { return this.FOrganizationDisplayNames; }

    }
    public ArrayList OrganizationURLs
    {
        get { return this.FOrganizationURLs; }

    }
}
}

namespace SBXMLSAMLMetadata
{
// TElSAMLSPSSODescriptorElement
public class TElSAMLSPSSODescriptorElement : TElSAMLSSODescriptorType
{

    /// <summary>
    /// Each boolean has a Use flag that marks presence, as in the requested-attribute class: the
    /// attribute is written only when its Use flag is true. The two lists own the service element
    /// objects, and Cleanup and Destroy release them.
    /// </summary>
    protected bool FAuthnRequestsSigned;
    protected bool FUseAuthnRequestsSigned;
    protected bool FWantAssertionsSigned;
    protected bool FUseWantAssertionsSigned;
    protected ArrayList FAssertionConsumerServices;
    protected ArrayList FAttributeConsumingServices;

    private void Cleanup()
    {
        this.FAuthnRequestsSigned = false;
        this.FUseAuthnRequestsSigned = false;
        this.FWantAssertionsSigned = false;
        this.FUseWantAssertionsSigned = false;
        SBXMLSAMLCore.__Global.FreeList(this.FAssertionConsumerServices);

        SBXMLSAMLCore.__Global.FreeList(this.FAttributeConsumingServices);
    }

    /// <summary>
    /// FElementName is set before anything else and released in Destroy. The list fields are
    /// created here, and Cleanup only empties them.
    /// </summary>
    public TElSAMLSPSSODescriptorElement()
        : base()
    {
        this.FElementName = "SPSSODescriptor";
        this.FAuthnRequestsSigned = false;
        this.FUseAuthnRequestsSigned = false;
        this.FWantAssertionsSigned = false;
        this.FUseWantAssertionsSigned = false;
        this.FAssertionConsumerServices = new ArrayList();

        this.FAttributeConsumingServices = new ArrayList();

    }
    public override void Destroy()
    {
        TElSAMLSPSSODescriptorElement _this = this;
        _this.Cleanup();
        {
            object __tmp68 = this.FAssertionConsumerServices;
            SBUtils.__Global.FreeAndNil(ref __tmp68);
            this.FAssertionConsumerServices = (ArrayList)__tmp68;
            __tmp68 = this.FAttributeConsumingServices;
            SBUtils.__Global.FreeAndNil(ref __tmp68);
            this.FAttributeConsumingServices = (ArrayList)__tmp68;
            SBUtils.__Global.ReleaseString(ref this.FElementName);
            base.Destroy();
        }
    }
    public override void Clear()
    {
        TElSAMLSPSSODescriptorElement _this = this;
        _this.Cleanup();
        base.Clear();
    }
    /// <summary>
    /// The base load runs first on the same Element, then the two optional boolean attributes are
    /// read. After that come the AssertionConsumerService children, at least one of which is
    /// required, and the AttributeConsumingService children, which may be absent.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
        base.LoadFromXML(Element);

        // Element is used without a null check here, so a null argument must already have been
        // rejected by base.LoadFromXML.
        TElXMLDOMNode Node = Element.Attributes.GetNamedItem("AuthnRequestsSigned");
        if (Node != null)
        {
            this.FAuthnRequestsSigned = SBXMLSAMLCore.__Global.XMLStrToBool(((TElXMLDOMAttr)(Node)).Value);
            this.FUseAuthnRequestsSigned = true;
        }

        Node = Element.Attributes.GetNamedItem("WantAssertionsSigned");
        if (Node != null)
        {
            this.FWantAssertionsSigned = SBXMLSAMLCore.__Global.XMLStrToBool(((TElXMLDOMAttr)(Node)).Value);
            this.FUseWantAssertionsSigned = true;
        }

        int I;
        TElSAMLElement SAMLElement;

        TElXMLNamespaceMap Map = new TElXMLNamespaceMap();
        try
        {

            Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");

            TElXMLNodeSet AssertionConsumerServiceNodes = Element.SelectNodes("md:AssertionConsumerService", Map);
            try
            {
                if (AssertionConsumerServiceNodes != null)
                    for (I = 0; I <= AssertionConsumerServiceNodes.Count - 1; I++)
                    {
                        SAMLElement = new TElSAMLAssertionConsumerServiceElement();
                        SAMLElement.LoadFromXML((TElXMLDOMElement)(AssertionConsumerServiceNodes.get_NodeDefault(I)));
                        this.FAssertionConsumerServices.Add(SAMLElement);
                    }
            }
            finally
            {
                {
                    object __tmp71 = AssertionConsumerServiceNodes;
                    SBUtils.__Global.FreeAndNil(ref __tmp71);
                    AssertionConsumerServiceNodes = (TElXMLNodeSet)__tmp71;
                }
            }
        }
        finally
        {
            {
                object __tmp70 = Map;

                SBUtils.__Global.FreeAndNil(ref __tmp70);
                Map = (TElXMLNamespaceMap)__tmp70;
            }
        }
        // At least one AssertionConsumerService is required. If none is found the load throws,
        // with the boolean attributes already read.
        if (this.FAssertionConsumerServices.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element.");

        Map = new TElXMLNamespaceMap();
        try
        {

            Map.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");

            // AttributeConsumingService children are optional, and there is no count check after
            // this pass.
            TElXMLNodeSet AttributeConsumingServiceNodes = Element.SelectNodes("md:AttributeConsumingService", Map);
            try
            {
                if (AttributeConsumingServiceNodes != null)
                    for (I = 0; I <= AttributeConsumingServiceNodes.Count - 1; I++)
                    {
                        SAMLElement = new TElSAMLAttributeConsumingServiceElement();
                        SAMLElement.LoadFromXML((TElXMLDOMElement)(AttributeConsumingServiceNodes.get_NodeDefault(I)));
                        this.FAttributeConsumingServices.Add(SAMLElement);
                    }
            }
            finally
            {
                {
                    object __tmp74 = AttributeConsumingServiceNodes;
                    SBUtils.__Global.FreeAndNil(ref __tmp74);
                    AttributeConsumingServiceNodes = (TElXMLNodeSet)__tmp74;
                }
            }
        }
        finally
        {
            {
                object __tmp73 = Map;

                SBUtils.__Global.FreeAndNil(ref __tmp73);
                Map = (TElXMLNamespaceMap)__tmp73;
            }
        }
    }
    /// <summary>
    /// The base save produces the element, and this class then adds its two optional attributes and
    /// the service children. Assertion consumer services come before attribute consuming services.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
        TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);

        if (this.FUseAuthnRequestsSigned)
            Result.SetAttribute("AuthnRequestsSigned", SBXMLSAMLCore.__Global.BoolToXMLStr(this.FAuthnRequestsSigned));

        if (this.FUseWantAssertionsSigned)
            Result.SetAttribute("WantAssertionsSigned", SBXMLSAMLCore.__Global.BoolToXMLStr(this.FWantAssertionsSigned));

        TElXMLDOMElement Element;
        int I;

        // This check comes after the attributes are set on Result, so an empty service list still
        // throws and no element is returned.
        if (this.FAssertionConsumerServices.Count < 1)
            throw new EElSAMLError(725009, "Invalid XML element.");
        for (I = 0; I <= this.FAssertionConsumerServices.Count - 1; I++)
        {
            // With FAutoAssignIndexes on, each service lacking ExplicitIndex gets its 1-based list
            // position, and the stored object is changed. For example, with three services where
            // only the second is explicit, the first gets 1, the third gets 3, and the second
            // keeps its own value.
            if (this.FAutoAssignIndexes && !((TElSAMLAssertionConsumerServiceElement)(this.FAssertionConsumerServices[I])).ExplicitIndex)
                ((TElSAMLAssertionConsumerServiceElement)(this.FAssertionConsumerServices[I]))._Index = I + 1;

            Element = ((TElSAMLElement)(this.FAssertionConsumerServices[I])).SaveToXML(Document);
            Result.AppendChild(Element);
        }

        // An empty AttributeConsumingServices list simply writes no such children.
        for (I = 0; I <= this.FAttributeConsumingServices.Count - 1; I++)
        {
            Element = ((TElSAMLElement)(this.FAttributeConsumingServices[I])).SaveToXML(Document);
            Result.AppendChild(Element);
        }

        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Result != null))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLSPSSODescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);

        return Result;
    }
    /// <summary>
    /// The setter leaves UseAuthnRequestsSigned unchanged, so UseAuthnRequestsSigned must also be
    /// true for the attribute to be saved.
    /// </summary>
    public bool AuthnRequestsSigned
    {
        get { return this.FAuthnRequestsSigned; }
        set { this.FAuthnRequestsSigned = value; }
    }

    public bool UseAuthnRequestsSigned
    {
        get { return this.FUseAuthnRequestsSigned; }
        set { this.FUseAuthnRequestsSigned = value; }
    }

    /// <summary>
    /// As with AuthnRequestsSigned, the value reaches XML only when UseWantAssertionsSigned is
    /// true.
    /// </summary>
    public bool WantAssertionsSigned
    {
        get { return this.FWantAssertionsSigned; }
        set { this.FWantAssertionsSigned = value; }
    }

    public bool UseWantAssertionsSigned
    {
        get { return this.FUseWantAssertionsSigned; }
        set { this.FUseWantAssertionsSigned = value; }
    }

    /// <summary>
    /// Both lists are returned live, with no setter. Their items must be the service element types,
    /// because SaveToXML casts to TElSAMLAssertionConsumerServiceElement when assigning indexes.
    /// </summary>
    public ArrayList AssertionConsumerServices
    {
        get { return this.FAssertionConsumerServices; }

    }
    public ArrayList AttributeConsumingServices
    {
        get { return this.FAttributeConsumingServices; }

    }
}
}
