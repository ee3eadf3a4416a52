/*
 * Models two SAML 2.0 metadata elements, an EntitiesDescriptor group and a RoleDescriptor, and
 * converts each between a DOM element and typed fields. LoadFromXML checks the element's local
 * name, resets state through Clear, and loads an enveloped ds:Signature, verifying it when a
 * signature handler is set. It then reads attributes and child elements into owned lists and
 * objects. SaveToXML builds a new metadata-namespace element from those fields and signs it last.
 * Cleanup is shared by Clear and Destroy, and an EntitiesDescriptor nests further descriptors
 * recursively and must hold at least one entry on both load and save.
 */
using System;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLUtils;
using SBDumper;
using SBStrUtils;
using SBLists;
using SBStringList;
using SBXMLSig;


namespace SBXMLSAMLMetadata
{

	/// <summary>
	/// Group of entity descriptors; its entries may be single EntityDescriptor objects or further
	/// instances of this class, loaded recursively.
	/// </summary>
	public class TElSAMLEntitiesDescriptorElement : TElSAMLMetadataRootElement
	{
		/// <summary>
		/// Local name that LoadFromXML requires on its input and SaveToXML writes; Cleanup leaves
		/// it alone, so Clear keeps the check working, and only Destroy releases it.
		/// </summary>
		protected string FElementName;

		/// <summary>
		/// True after a load finds a ds:Signature child, or when set by the caller; SaveToXML signs
		/// only while it is true.
		/// </summary>
		protected bool FSigned;

		protected string FID;

		/// <summary>
		/// EmptyDateTime marks the unset state; SaveToXML compares against it to decide whether
		/// validUntil is written.
		/// </summary>
		protected System.DateTime FValidUntil;

		protected string FCacheDuration;

		protected TElXMLSignature FSignature;

		/// <summary>
		/// Holds TElSAMLElement items for the non-metadata children of an Extensions element.
		/// </summary>
		protected ArrayList FExtensions;

		protected string FName;

		/// <summary>
		/// Mixed list of TElSAMLEntityDescriptorElement and nested TElSAMLEntitiesDescriptorElement
		/// items; SaveToXML reads each as TElSAMLElement.
		/// </summary>
		protected ArrayList FEntities;

		/// <summary>
		/// Resets every loaded value for Clear and Destroy, freeing the signature object and
		/// passing both lists to FreeList while keeping the list objects themselves alive for
		/// reuse.
		/// </summary>
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FID);
			FValidUntil = SBUtils.__Global.EmptyDateTime();
			SBUtils.__Global.ReleaseString(ref FCacheDuration);
			object tempObj0 = FSignature;
			SBUtils.__Global.FreeAndNil(ref tempObj0);
			FSignature = (TElXMLSignature)(tempObj0);
			FSigned = false;
			SBXMLSAMLCore.__Global.FreeList(FExtensions);
			SBXMLSAMLCore.__Global.FreeList(FEntities);
		}

		public TElSAMLEntitiesDescriptorElement() : base()
		{
			{
				{
					FElementName = "EntitiesDescriptor";
					FID = SBStrUtils.__Global.EmptyString;
					FValidUntil = SBUtils.__Global.EmptyDateTime();
					FCacheDuration = SBStrUtils.__Global.EmptyString;
					FSignature = null;
					FExtensions = new ArrayList();
					FName = SBStrUtils.__Global.EmptyString;
					FEntities = new ArrayList();
				}
			}
		}

		/// <summary>
		/// Cleanup runs first so the lists are processed by FreeList before the list objects are
		/// freed.
		/// </summary>
		public override void Destroy()
		{
			this.Cleanup();
			SBUtils.__Global.ReleaseString(ref FElementName);
			object tempObj0 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObj0);
			FExtensions = (ArrayList)(tempObj0);
			object tempObj1 = FEntities;
			SBUtils.__Global.FreeAndNil(ref tempObj1);
			FEntities = (ArrayList)(tempObj1);
			base.Destroy();
		}

		public override void Clear()
		{
			this.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Rebuilds this object from Element; throws 725003 on null, 725009 on a wrong local name
		/// or when no entity entries are found.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLNamespaceMap NamespaceMap = default(TElXMLNamespaceMap);
			TElXMLNodeSet NodeSet = default(TElXMLNodeSet);
			TElXMLDOMElement Node = default(TElXMLDOMElement);
			TElXMLDOMNode ChildNode;
			TElXMLDOMNode Attr;
			TElSAMLElement Ext;
			TElSAMLEntitiesDescriptorElement Entities;
			TElSAMLEntityDescriptorElement Entity;
			int i;
			int stop;
			// Tracing runs only when a dumper exists and is not switched off, and only for a
			// non-null element.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				if (Element != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntitiesDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
				}
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != FElementName)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			/* The XML element is of the correct type */
			this.Clear();
			FXMLElement = Element;
			/* Trying to load EntitiesDescriptor tag verifying it with a signature first */
			Node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (Node != null)
			{
				FSigned = true;
				/* Get signature */
				FSignature = new TElXMLSignature();
				/* Load */
				FSignature.LoadFromXML(Node);
				// Without a TElSAMLSignatureHandler the signature is parsed and Signed set, but no
				// verification runs; with one, a failed check aborts the load.
				if (FHandler != null && FHandler is TElSAMLSignatureHandler)
				{
					if (!FHandler.Unprotect(Element.OwnerDocument, Element, out Node))
					{
						throw new EElSAMLError("Element signature is invalid");
					}
				}
			}
			/* Load Attributes */
			Attr = Element.Attributes.GetNamedItem("validUntil");
			// Each attribute is optional; an absent one leaves the value set by Clear, such as the
			// EmptyDateTime for validUntil.
			if (Attr != null)
			{
				FValidUntil = SBXMLUtils.__Global.XMLStringToDateTime((Attr as TElXMLDOMAttr).Value);
			}
			Attr = Element.Attributes.GetNamedItem("cacheDuration");
			if (Attr != null)
			{
				FCacheDuration = (Attr as TElXMLDOMAttr).Value;
			}
			Attr = Element.Attributes.GetNamedItem("ID");
			if (Attr != null)
			{
				FID = (Attr as TElXMLDOMAttr).Value;
			}
			Attr = Element.Attributes.GetNamedItem("Name");
			if (Attr != null)
			{
				FName = (Attr as TElXMLDOMAttr).Value;
			}
			/* Load Extensions */
			Node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			// Only element children outside the metadata namespace become extensions; text,
			// comments and metadata-namespace children are skipped.
			if (Node != null)
			{
				for (ChildNode = Node.FirstChild; ChildNode != null; ChildNode = ChildNode.NextSibling)
				{
					if (ChildNode is TElXMLDOMElement && ChildNode.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata")
					{
						Ext = new TElSAMLElement();
						Ext.LoadFromXML(ChildNode as TElXMLDOMElement);
						FExtensions.Add(Ext);
					}
				}
			}
			/* Load Entity Descriptors */
			NamespaceMap = new TElXMLNamespaceMap();
			try
			{
				NamespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				NodeSet = Element.SelectNodes("md:EntityDescriptor", NamespaceMap);
				if (NodeSet != null)
				{
					stop = NodeSet.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						// Each EntityDescriptor gets its own object, which parses the node and is
						// appended to the shared entry list.
						Entity = new TElSAMLEntityDescriptorElement();
						Entity.LoadFromXML(NodeSet.get_NodeDefault(i) as TElXMLDOMElement);
						FEntities.Add(Entity);
					}
				}
			}
			finally
			{
				object tempObj0 = NodeSet;
				SBUtils.__Global.FreeAndNil(ref tempObj0);
				NodeSet = (TElXMLNodeSet)(tempObj0);
				object tempObj1 = NamespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempObj1);
				NamespaceMap = (TElXMLNamespaceMap)(tempObj1);
			}
			/* Load nested EntitiesDescriptors */
			NamespaceMap = new TElXMLNamespaceMap();
			try
			{
				NamespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				NodeSet = Element.SelectNodes("md:EntitiesDescriptor", NamespaceMap);
				if (NodeSet != null)
				{
					stop = NodeSet.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						// Recursion: the nested group runs this same LoadFromXML, including its
						// own at-least-one-entry check.
						Entities = new TElSAMLEntitiesDescriptorElement();
						Entities.LoadFromXML(NodeSet.get_NodeDefault(i) as TElXMLDOMElement);
						FEntities.Add(Entities);
					}
				}
			}
			finally
			{
				object tempObj2 = NodeSet;
				SBUtils.__Global.FreeAndNil(ref tempObj2);
				NodeSet = (TElXMLNodeSet)(tempObj2);
				object tempObj3 = NamespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempObj3);
				NamespaceMap = (TElXMLNamespaceMap)(tempObj3);
			}
			// An empty group is rejected: for example, an EntitiesDescriptor holding only
			// Extensions yields a count of 0 and throws 725009.
			if (FEntities.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
		}

		/// <summary>
		/// Builds a fresh element in Document from the fields; Extensions are written before
		/// entries, and signing happens after all children exist.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement Node, Node1;
			int i;
			int stop;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				if (Document != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntitiesDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
				}
			}
			/* Create Base XML Element */
			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName);
			/* Fill attributes */
			if (!SBUtils.__Global.DateTimeEquals(FValidUntil, SBUtils.__Global.EmptyDateTime()))
			{
				Result.SetAttribute("validUntil", SBXMLSAMLCore.__Global.DateTimeToString(FValidUntil));
			}
			else if ((FCacheDuration) != null && (FCacheDuration).Length > 0)
			{
				Result.SetAttribute("cacheDuration", FCacheDuration);
			}
			if ((FID) != null && (FID).Length > 0)
			{
				Result.SetAttribute("ID", FID);
			}
			if ((FName) != null && (FName).Length > 0)
			{
				Result.SetAttribute("Name", FName);
			}
			/* Save extensions */
			if (FExtensions.Count > 0)
			{
				Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions");
				Result.AppendChild(Node);
				stop = FExtensions.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					Node1 = (FExtensions[i] as TElSAMLElement).SaveToXML(Document);
					Node.AppendChild(Node1);
				}
			}
			/* Save entities if we have available */
			if (FEntities.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			stop = FEntities.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				// Entries must be TElSAMLElement descendants; any other item gives null from the
				// cast and the call throws.
				Node = (FEntities[i] as TElSAMLElement).SaveToXML(Document);
				Result.AppendChild(Node);
			}
			/* Signing */
			if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler)
			{
				FHandler.Protect(Document, Result);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				if (Result != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLEntitiesDescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
				}
			}
			return Result;
		}

		/// <summary>
		/// Setting this to true makes SaveToXML sign through the handler when it is a
		/// TElSAMLSignatureHandler.
		/// </summary>
		public bool Signed
		{
			get {
				return FSigned;
			}
			set {
				FSigned = value;
			}
		}

		public string ID
		{
			get {
				return FID;
			}
			set {
				FID = value;
			}
		}

		public System.DateTime ValidUntil
		{
			get {
				return FValidUntil;
			}
			set {
				FValidUntil = value;
			}
		}

		public string CacheDuration
		{
			get {
				return FCacheDuration;
			}
			set {
				FCacheDuration = value;
			}
		}

		/// <summary>
		/// Null until a load finds a ds:Signature; Cleanup frees the object, so a reference kept
		/// past Clear must not be used.
		/// </summary>
		public TElXMLSignature Signature
		{
			get {
				return FSignature;
			}
		}

		/// <summary>
		/// Returns the live list that SaveToXML walks; added items must be TElSAMLElement
		/// instances.
		/// </summary>
		public ArrayList Extensions
		{
			get {
				return FExtensions;
			}
		}

		public string Name
		{
			get {
				return FName;
			}
			set {
				FName = value;
			}
		}

		/// <summary>
		/// Returns the live entry list; it needs at least one TElSAMLElement item before SaveToXML
		/// can succeed.
		/// </summary>
		public ArrayList Entities
		{
			get {
				return FEntities;
			}
		}
	}

	/// <summary>
	/// Base role descriptor with protocol list, key descriptors, organization and contact persons;
	/// its element name defaults to RoleDescriptor.
	/// </summary>
	public class TElSAMLRoleDescriptorElement : TElSAMLElement
	{
		/// <summary>
		/// Local name checked on load and written on save; Cleanup does not release it, so Clear
		/// keeps the check intact.
		/// </summary>
		protected string FElementName;

		protected bool FSigned;

		protected string FID;

		protected System.DateTime FValidUntil;

		protected string FCacheDuration;

		/// <summary>
		/// Space-separated protocols written as protocolSupportEnumeration; construction and
		/// Cleanup seed it with the SAML 2.0 protocol URN.
		/// </summary>
		protected TElStringList FProtocolSupportEnumeration;

		protected string FErrorURL;

		protected TElXMLSignature FSignature;

		protected ArrayList FExtensions;

		protected ArrayList FKeyDescriptors;

		/// <summary>
		/// Owned object: Cleanup frees whatever is held here, including an object assigned through
		/// the Organization setter.
		/// </summary>
		protected TElSAMLOrganizationElement FOrganization;

		protected ArrayList FContactPersons;

		/// <summary>
		/// Besides releasing fields, it re-seeds the protocol list with the single SAML 2.0 entry,
		/// so a cleared role still saves a valid protocolSupportEnumeration.
		/// </summary>
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FValidUntil = SBUtils.__Global.EmptyDateTime();
			SBUtils.__Global.ReleaseString(ref FCacheDuration);
			FProtocolSupportEnumeration.Clear();
			FProtocolSupportEnumeration.Add("urn:oasis:names:tc:SAML:2.0:protocol");
			SBUtils.__Global.ReleaseString(ref FErrorURL);
			object tempObj0 = FSignature;
			SBUtils.__Global.FreeAndNil(ref tempObj0);
			FSignature = (TElXMLSignature)(tempObj0);
			object tempObj1 = FOrganization;
			SBUtils.__Global.FreeAndNil(ref tempObj1);
			FOrganization = (TElSAMLOrganizationElement)(tempObj1);
			FSigned = false;
			SBXMLSAMLCore.__Global.FreeList(FExtensions);
			SBXMLSAMLCore.__Global.FreeList(FKeyDescriptors);
			SBXMLSAMLCore.__Global.FreeList(FContactPersons);
		}

		public TElSAMLRoleDescriptorElement() : base()
		{
			{
				{
					FElementName = "RoleDescriptor";
					FID = SBStrUtils.__Global.EmptyString;
					FValidUntil = SBUtils.__Global.EmptyDateTime();
					FCacheDuration = SBStrUtils.__Global.EmptyString;
					FProtocolSupportEnumeration = new TElStringList();
					FProtocolSupportEnumeration.Add("urn:oasis:names:tc:SAML:2.0:protocol");
					FErrorURL = SBStrUtils.__Global.EmptyString;
					FSignature = null;
					FOrganization = null;
					FExtensions = new ArrayList();
					FKeyDescriptors = new ArrayList();
					FContactPersons = new ArrayList();
				}
			}
		}

		/// <summary>
		/// The list objects are freed only after Cleanup has passed their contents to FreeList.
		/// </summary>
		public override void Destroy()
		{
			this.Cleanup();
			object tempObj0 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObj0);
			FExtensions = (ArrayList)(tempObj0);
			object tempObj1 = FProtocolSupportEnumeration;
			SBUtils.__Global.FreeAndNil(ref tempObj1);
			FProtocolSupportEnumeration = (TElStringList)(tempObj1);
			object tempObj2 = FContactPersons;
			SBUtils.__Global.FreeAndNil(ref tempObj2);
			FContactPersons = (ArrayList)(tempObj2);
			object tempObj3 = FKeyDescriptors;
			SBUtils.__Global.FreeAndNil(ref tempObj3);
			FKeyDescriptors = (ArrayList)(tempObj3);
			SBUtils.__Global.ReleaseString(ref FElementName);
			base.Destroy();
		}

		public override void Clear()
		{
			this.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Throws 725003 on null and 725009 on a wrong local name or a missing or unsupported
		/// protocolSupportEnumeration.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLNamespaceMap NamespaceMap = default(TElXMLNamespaceMap);
			TElXMLNodeSet NodeSet = default(TElXMLNodeSet);
			TElXMLDOMElement Node = default(TElXMLDOMElement);
			TElXMLDOMNode ChildNode;
			TElXMLDOMNode Attr;
			TElSAMLElement Ext;
			string[] Buf;
			bool Metadata;
			int i;
			int stop;
			string PossibleMetadataNamespace;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				if (Element != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRoleDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
				}
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != FElementName)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			/* The XML element is of the correct type */
			this.Clear();
			FXMLElement = Element;
			// Chooses the namespace for KeyDescriptor lookup: the element's own namespace when it
			// is SAML 2.0 or 1.1 metadata, otherwise 2.0. An element in the 1.1 metadata namespace
			// therefore matches 1.1 KeyDescriptors, while extensions, organization and contacts
			// are still sought in 2.0.
			if (Element.NamespaceURI != null && Element.NamespaceURI != SBStrUtils.__Global.EmptyString)
			{
				if (SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:metadata") || SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "urn:oasis:names:tc:SAML:1.1:metadata"))
				{
					PossibleMetadataNamespace = Element.NamespaceURI;
				}
				else
				{
					PossibleMetadataNamespace = ("urn:oasis:names:tc:SAML:2.0:metadata");
				}
			}
			else
			{
				PossibleMetadataNamespace = ("urn:oasis:names:tc:SAML:2.0:metadata");
			}
			/* Trying to load role descriptor verifying it with a signature first */
			Node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (Node != null)
			{
				FSigned = true;
				/* Get signature */
				FSignature = new TElXMLSignature();
				/* Load */
				FSignature.LoadFromXML(Node);
				// Verification needs a TElSAMLSignatureHandler; otherwise the signature is only
				// parsed and recorded.
				if (FHandler != null && FHandler is TElSAMLSignatureHandler)
				{
					if (!FHandler.Unprotect(Element.OwnerDocument, Element, out Node))
					{
						throw new EElSAMLError("Element signature is invalid");
					}
				}
			}
			/* Load attributes */
			Attr = Element.Attributes.GetNamedItem("validUntil");
			if (Attr != null)
			{
				FValidUntil = SBXMLUtils.__Global.XMLStringToDateTime((Attr as TElXMLDOMAttr).Value);
			}
			Attr = Element.Attributes.GetNamedItem("cacheDuration");
			if (Attr != null)
			{
				FCacheDuration = (Attr as TElXMLDOMAttr).Value;
			}
			Attr = Element.Attributes.GetNamedItem("ID");
			if (Attr != null)
			{
				FID = (Attr as TElXMLDOMAttr).Value;
			}
			Attr = Element.Attributes.GetNamedItem("errorURL");
			if (Attr != null)
			{
				FErrorURL = (Attr as TElXMLDOMAttr).Value;
			}
			// The attribute is required and must list the SAML 2.0 or 1.1 protocol URN; for
			// example a value holding the 2.0 URN and one custom URN gives two list entries and
			// passes, while only the custom URN throws 725009.
			Attr = Element.Attributes.GetNamedItem("protocolSupportEnumeration");
			if (Attr != null)
			{
				Metadata = false;
				Buf = SBStrUtils.__Global.StringSplit((Attr as TElXMLDOMAttr).Value, ' ', true);
				FProtocolSupportEnumeration.Clear();
				if (Buf != null)
				{
					for (i = 0; i < Buf.Length; i++)
					{
						// Loaded values replace the default 2.0 protocol entry that Clear
						// re-adds, so the list holds exactly the values of the attribute.
						FProtocolSupportEnumeration.Add(Buf[i]);
						if (SBStrUtils.__Global.StringEquals(Buf[i], "urn:oasis:names:tc:SAML:2.0:protocol") || SBStrUtils.__Global.StringEquals(Buf[i], "urn:oasis:names:tc:SAML:1.1:protocol"))
						{
							Metadata = true;
						}
					}
				}
				// Checked after the loop, so the list keeps all split values even when the load is
				// then rejected.
				if (!Metadata)
				{
					throw new EElSAMLError(725009, "Invalid XML element.");
				}
			}
			else
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			/* Load Extensions */
			Node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			if (Node != null)
			{
				// Only element children outside the metadata namespace are kept as extensions.
				for (ChildNode = Node.FirstChild; ChildNode != null; ChildNode = ChildNode.NextSibling)
				{
					if (ChildNode is TElXMLDOMElement && ChildNode.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata")
					{
						Ext = new TElSAMLElement();
						Ext.LoadFromXML(ChildNode as TElXMLDOMElement);
						FExtensions.Add(Ext);
					}
				}
			}
			/* Load organization if we have available */
			Node = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Organization", "urn:oasis:names:tc:SAML:2.0:metadata");
			// Only the first Organization child found is loaded; absence leaves FOrganization
			// null.
			if (Node != null)
			{
				FOrganization = new TElSAMLOrganizationElement();
				FOrganization.LoadFromXML(Node);
			}
			/* Load Contact Persons */
			NamespaceMap = new TElXMLNamespaceMap();
			try
			{
				NamespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				NodeSet = Element.SelectNodes("md:ContactPerson", NamespaceMap);
				if (NodeSet != null)
				{
					stop = NodeSet.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						Ext = new TElSAMLContactPersonElement();
						Ext.LoadFromXML(NodeSet.get_NodeDefault(i) as TElXMLDOMElement);
						FContactPersons.Add(Ext);
					}
				}
			}
			finally
			{
				object tempObj0 = NodeSet;
				SBUtils.__Global.FreeAndNil(ref tempObj0);
				NodeSet = (TElXMLNodeSet)(tempObj0);
				object tempObj1 = NamespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempObj1);
				NamespaceMap = (TElXMLNamespaceMap)(tempObj1);
			}
			/* Load key descriptors if we have available */
			NamespaceMap = new TElXMLNamespaceMap();
			try
			{
				NamespaceMap.AddNamespace("md", PossibleMetadataNamespace);
				NodeSet = Element.SelectNodes("md:KeyDescriptor", NamespaceMap);
				if (NodeSet != null)
				{
					stop = NodeSet.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						Ext = new TElSAMLKeyDescriptorElement();
						Ext.LoadFromXML(NodeSet.get_NodeDefault(i) as TElXMLDOMElement);
						FKeyDescriptors.Add(Ext);
					}
				}
			}
			finally
			{
				object tempObj2 = NodeSet;
				SBUtils.__Global.FreeAndNil(ref tempObj2);
				NodeSet = (TElXMLNodeSet)(tempObj2);
				object tempObj3 = NamespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempObj3);
				NamespaceMap = (TElXMLNamespaceMap)(tempObj3);
			}
		}

		/// <summary>
		/// Writes protocolSupportEnumeration first, then optional attributes, then children in the
		/// order Extensions, KeyDescriptors, Organization, ContactPersons, and signs last.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			TElXMLDOMElement Node;
			TElXMLDOMElement Node1;
			string newBuf;
			int i;
			int stop;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				if (Document != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRoleDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
				}
			}
			/* Create Base XML Element */
			Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", FElementName);
			/* Save Attributes */
			newBuf = "";
			// Joins entries with single spaces and no trailing space: ["a", "b"] gives "a b"; an
			// empty list gives an empty attribute value.
			stop = FProtocolSupportEnumeration.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				if (i < FProtocolSupportEnumeration.Count - 1)
				{
					newBuf = newBuf + FProtocolSupportEnumeration[i] + " ";
				}
				else
				{
					newBuf = newBuf + FProtocolSupportEnumeration[i];
				}
			}
			Result.SetAttribute("protocolSupportEnumeration", newBuf);
			SBUtils.__Global.ReleaseString(ref newBuf);
			// Only one of validUntil and cacheDuration is written, with validUntil taking
			// precedence when set.
			if (!SBUtils.__Global.DateTimeEquals(FValidUntil, SBUtils.__Global.EmptyDateTime()))
			{
				Result.SetAttribute("validUntil", SBXMLSAMLCore.__Global.DateTimeToString(FValidUntil));
			}
			else if ((FCacheDuration) != null && (FCacheDuration).Length > 0)
			{
				Result.SetAttribute("cacheDuration", FCacheDuration);
			}
			if ((FID) != null && (FID).Length > 0)
			{
				Result.SetAttribute("ID", FID);
			}
			if ((FErrorURL) != null && (FErrorURL).Length > 0)
			{
				Result.SetAttribute("errorURL", FErrorURL);
			}
			/* Save extensions */
			if (FExtensions.Count > 0)
			{
				Node = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions");
				Result.AppendChild(Node);
				stop = FExtensions.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					Node1 = (FExtensions[i] as TElSAMLElement).SaveToXML(Document);
					Node.AppendChild(Node1);
				}
			}
			/* Save key descriptors */
			stop = FKeyDescriptors.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				Node = (FKeyDescriptors[i] as TElSAMLElement).SaveToXML(Document);
				Result.AppendChild(Node);
			}
			/* Save organization if we have available */
			if (FOrganization != null)
			{
				Node = FOrganization.SaveToXML(Document);
				Result.AppendChild(Node);
			}
			/* Save contact persons  */
			stop = FContactPersons.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				Node = (FContactPersons[i] as TElSAMLElement).SaveToXML(Document);
				Result.AppendChild(Node);
			}
			/* Signing */
			if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler)
			{
				FHandler.Protect(Document, Result);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				if (Result != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLRoleDescriptorElement", "SaveToXML", "Result: " + Result.InnerXML);
				}
			}
			return Result;
		}

		public bool Signed
		{
			get {
				return FSigned;
			}
			set {
				FSigned = value;
			}
		}

		public string ID
		{
			get {
				return FID;
			}
			set {
				FID = value;
			}
		}

		public System.DateTime ValidUntil
		{
			get {
				return FValidUntil;
			}
			set {
				FValidUntil = value;
			}
		}

		public string CacheDuration
		{
			get {
				return FCacheDuration;
			}
			set {
				FCacheDuration = value;
			}
		}

		/// <summary>
		/// Live list that SaveToXML joins; a load replaces its contents with the split attribute
		/// value.
		/// </summary>
		public TElStringList ProtocolSupportEnumeration
		{
			get {
				return FProtocolSupportEnumeration;
			}
		}

		public string ErrorURL
		{
			get {
				return FErrorURL;
			}
			set {
				FErrorURL = value;
			}
		}

		/// <summary>
		/// Null until a load finds a ds:Signature; freed and cleared by Cleanup.
		/// </summary>
		public TElXMLSignature Signature
		{
			get {
				return FSignature;
			}
		}

		public ArrayList Extensions
		{
			get {
				return FExtensions;
			}
		}

		public ArrayList KeyDescriptors
		{
			get {
				return FKeyDescriptors;
			}
		}

		/// <summary>
		/// The assigned organization becomes owned by this object and is freed by Cleanup.
		/// </summary>
		public TElSAMLOrganizationElement Organization
		{
			get {
				return FOrganization;
			}
			set {
				FOrganization = value;
			}
		}

		/// <summary>
		/// Live list of TElSAMLElement items, written after the organization by SaveToXML.
		/// </summary>
		public ArrayList ContactPersons
		{
			get {
				return FContactPersons;
			}
		}
	}

}
