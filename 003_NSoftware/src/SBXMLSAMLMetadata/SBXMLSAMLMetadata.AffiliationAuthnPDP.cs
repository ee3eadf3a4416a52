/*
 * Maps four SAML 2.0 metadata elements between the XML DOM and objects: AffiliationDescriptor,
 * AuthnAuthorityDescriptor, PDPDescriptor and AdditionalMetadataLocation. Each class follows the
 * same life cycle. LoadFromXML checks an element and reads its attributes and child elements into
 * fields and lists. SaveToXML builds a new element in a given document from those fields. Clear
 * resets state through a private Cleanup, and Destroy runs Cleanup before freeing the list
 * containers themselves. The two role descriptors let TElSAMLRoleDescriptorElement handle the
 * shared role content first, then add their own service lists and name ID formats after it.
 */
using System;
using SBXMLSAMLCore;
using System.Xml;
using SBXMLCore;
using SBLists;
using SBStringList;
using SBDumper;
using SBStrUtils;
using SBUtils;
using SBXMLUtils;
using SBXMLSig;
namespace SBXMLSAMLMetadata
{
	/// <summary>
	/// Holds an md:AffiliationDescriptor: owner ID, optional ID, validity and cache attributes, an
	/// optional signature, foreign-namespace extensions, a list of affiliate member IDs that must
	/// not be empty, and key descriptors.
	/// </summary>
	public class TElSAMLAffiliationDescriptorElement : TElSAMLElement
	{
		/// <summary>
		/// Set true by LoadFromXML when a Signature child is found. SaveToXML reads it to decide
		/// whether to call the handler's Protect, and Cleanup resets it to false.
		/// </summary>
		protected bool FSigned;

		protected string FAffiliationOwnerID;

		protected string FID;

		/// <summary>
		/// EmptyDateTime marks the value as not set; SaveToXML compares against it to choose
		/// between writing validUntil and cacheDuration.
		/// </summary>
		protected DateTime FValidUntil;

		protected string FCacheDuration;

		/// <summary>
		/// Created only when a load finds a Signature child; otherwise null, and freed and set to
		/// null by Cleanup.
		/// </summary>
		protected TElXMLSignature FSignature;

		/// <summary>
		/// TElSAMLElement objects built from Extensions children that lie outside the metadata
		/// namespace.
		/// </summary>
		protected ArrayList FExtensions;

		/// <summary>
		/// Member IDs in document order; a load accepts each only up to 1024 characters.
		/// </summary>
		protected TElStringList FAffiliateMembers;

		/// <summary>
		/// TElSAMLKeyDescriptorElement objects, one per md:KeyDescriptor child, in document order.
		/// </summary>
		protected ArrayList FKeyDescriptors;

		/// <summary>
		/// Returns every field to its constructor default but keeps the three list objects, so
		/// Clear leaves the instance ready for another load. The signature object is freed and set
		/// to null, and the two element lists are passed to FreeList.
		/// </summary>
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FAffiliationOwnerID);
			SBUtils.__Global.ReleaseString(ref FID);
			FValidUntil = SBUtils.__Global.EmptyDateTime();
			SBUtils.__Global.ReleaseString(ref FCacheDuration);
			object tempRef_FSignature = FSignature;
			SBUtils.__Global.FreeAndNil(ref tempRef_FSignature);
			FSignature = (TElXMLSignature)tempRef_FSignature;
			FSigned = false;
			SBXMLSAMLCore.__Global.FreeList(FExtensions);
			SBXMLSAMLCore.__Global.FreeList(FKeyDescriptors);
			FAffiliateMembers.Clear();
		}

		/// <summary>
		/// Enforces the 1024-character limit on the owner ID. A null value counts as length 0 and
		/// is accepted, while a 1025-character value throws EElSAMLError and leaves the old value
		/// in place. LoadFromXML assigns the field directly rather than through this setter.
		/// </summary>
		protected void SetAffiliationOwnerID(string Value)
		{
			string @string = Value;
			int len;
			if (Value != null)
			{
				len = @string.Length;
			}
			else
			{
				len = 0;
			}
			if (len > 1024)
			{
				throw new EElSAMLError("md:entityIDType values are limited to 1024 characters length");
			}
		
			FAffiliationOwnerID = Value;
		}

		/// <summary>
		/// The lists are created here and live until Destroy; Cleanup and Clear only empty them.
		/// </summary>
		public TElSAMLAffiliationDescriptorElement() : base()
		{
			FAffiliationOwnerID = SBStrUtils.__Global.EmptyString;
			FID = SBStrUtils.__Global.EmptyString;
			FValidUntil = SBUtils.__Global.EmptyDateTime();
			FCacheDuration = SBStrUtils.__Global.EmptyString;
			FSignature = null;
			FExtensions = new ArrayList();
			FAffiliateMembers = new TElStringList();
			FKeyDescriptors = new ArrayList();
		}

		/// <summary>
		/// Cleanup must run first, while the lists still exist, because it passes them to FreeList
		/// and clears the member list. Only after that are the containers freed and set to null,
		/// and then the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			object tempRef_FExtensions = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempRef_FExtensions);
			FExtensions = (ArrayList)tempRef_FExtensions;
			object tempRef_FAffiliateMembers = FAffiliateMembers;
			SBUtils.__Global.FreeAndNil(ref tempRef_FAffiliateMembers);
			FAffiliateMembers = (TElStringList)tempRef_FAffiliateMembers;
			object tempRef_FKeyDescriptors = FKeyDescriptors;
			SBUtils.__Global.FreeAndNil(ref tempRef_FKeyDescriptors);
			FKeyDescriptors = (ArrayList)tempRef_FKeyDescriptors;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Parses an AffiliationDescriptor in a fixed order: check the element, clear old state,
		/// read and possibly verify the signature, read attributes, collect extensions, then read
		/// affiliate members and key descriptors. A null element throws code 725003. A wrong local
		/// name, a missing affiliationOwnerID, no AffiliateMember child, or a member over 1024
		/// characters throws code 725009. Fields read before the throw stay set.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// Tracing runs only when a dumper is installed with a nonzero level and the element is
			// not null, so InnerXML is never read on null here.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAffiliationDescriptorElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is compared; the element's own namespace is not checked at this
			// point.
			if (Element.LocalName != "AffiliationDescriptor")
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// Clear runs before anything is read, so a second load on the same instance does not
			// append to the lists from the first load.
			Clear();
			FXMLElement = Element;
			// The signature is looked up only as a direct child in the XML-DSig namespace.
			TElXMLDOMElement SignNode = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (SignNode != null)
			{
				FSigned = true;
				FSignature = new TElXMLSignature();
				FSignature.LoadFromXML(SignNode);
				// Verification happens only when the attached handler is a
				// TElSAMLSignatureHandler. With no handler, the signature is parsed and FSigned is
				// set, but nothing is checked. A false result from Unprotect aborts the load with
				// EElSAMLError.
				if (FHandler != null && FHandler is TElSAMLSignatureHandler)
				{
					if (!FHandler.Unprotect(Element.OwnerDocument, Element, out SignNode))
					{
						throw new EElSAMLError("Element signature is invalid");
					}
				}
			}
			// affiliationOwnerID is mandatory, and a missing attribute is rejected with code
			// 725009.
			TElXMLDOMNode Attribute = Element.Attributes.GetNamedItem("affiliationOwnerID");
			if (Attribute != null)
			{
				FAffiliationOwnerID = ((TElXMLDOMAttr)Attribute).Value;
			}
			else
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Attribute = Element.Attributes.GetNamedItem("validUntil");
			if (Attribute != null)
			{
				// validUntil is converted with XMLStringToDateTime; when the attribute is absent,
				// the EmptyDateTime set by Clear remains.
				FValidUntil = SBXMLUtils.__Global.XMLStringToDateTime(((TElXMLDOMAttr)Attribute).Value);
			}
			Attribute = Element.Attributes.GetNamedItem("cacheDuration");
			if (Attribute != null)
			{
				FCacheDuration = ((TElXMLDOMAttr)Attribute).Value;
			}
			Attribute = Element.Attributes.GetNamedItem("ID");
			if (Attribute != null)
			{
				FID = ((TElXMLDOMAttr)Attribute).Value;
			}
			// SignNode is reused here to hold the Extensions child. Only element nodes whose
			// namespace differs from the metadata namespace become TElSAMLElement entries; text,
			// comments and metadata-namespace elements are skipped.
			SignNode = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Extensions", "urn:oasis:names:tc:SAML:2.0:metadata");
			TElSAMLElement XmlElement;
			if (SignNode != null)
			{
				// Attribute is reused as the cursor that walks the Extensions children by sibling
				// links.
				for (Attribute = SignNode.FirstChild; Attribute != null; Attribute = Attribute.NextSibling)
				{
					if (Attribute is TElXMLDOMElement && Attribute.NamespaceURI != "urn:oasis:names:tc:SAML:2.0:metadata")
					{
						XmlElement = new TElSAMLElement();
						XmlElement.LoadFromXML((TElXMLDOMElement)Attribute);
						FExtensions.Add(XmlElement);
					}
				}
			}
			// Every loop below uses the same bound pattern. l starts at Count - 1, and the body
			// runs only if 0 <= l. l is then raised to Count, so the do-while stops when i reaches
			// it. For 3 items, l goes from 2 to 3 and i takes 0, 1, 2; for 0 items, l is -1 and
			// the body is skipped.
			int i = 0;
			int l = 0;
			// The md prefix is bound to the metadata namespace only for this query. The map and
			// node set are freed in the finally block, even when a member is rejected.
			TElXMLNamespaceMap namespaceMap = new TElXMLNamespaceMap();
			TElXMLNodeSet Items = null;
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:AffiliateMember", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							string s10 = ((TElXMLDOMElement)Items.get_NodeDefault(i)).TextContent;
							int len;
							if (s10 != null)
							{
								len = s10.Length;
							}
							else
							{
								len = 0;
							}
							// A member of up to 1024 characters is kept; a member of 1025
							// characters throws 725009 and stops the load.
							if (len <= 1024)
							{
								FAffiliateMembers.Add(((TElXMLDOMElement)Items.get_NodeDefault(i)).TextContent);
							}
							else
							{
								throw new EElSAMLError(725009, "Invalid XML element.");
							}
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items);
				Items = (TElXMLNodeSet)tempRef_Items;
				object tempRef_namespaceMap = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap;
			}
			// At least one AffiliateMember is required. An element with none is rejected only
			// after the query objects have been freed.
			if (FAffiliateMembers.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// A fresh namespace map is needed because the previous one was freed and set to null
			// in the finally block above.
			namespaceMap = new TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:KeyDescriptor", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							// Each KeyDescriptor child is parsed by its own element class and kept
							// in document order; that class's LoadFromXML decides what it accepts.
							XmlElement = new TElSAMLKeyDescriptorElement();
							XmlElement.LoadFromXML((TElXMLDOMElement)Items.get_NodeDefault(i));
							FKeyDescriptors.Add(XmlElement);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items2 = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items2);
				Items = (TElXMLNodeSet)tempRef_Items2;
				object tempRef_namespaceMap2 = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap2);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap2;
			}
		}

		/// <summary>
		/// Builds a new AffiliationDescriptor in Document from the current fields. Attributes come
		/// first, then the Extensions, AffiliateMember and KeyDescriptor children in that order,
		/// and finally the signature when requested. The element is returned without being appended
		/// to Document. With an empty member list, it throws 725009 after attributes and extensions
		/// have already been added.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAffiliationDescriptorElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			int i = 0;
			TElXMLDOMElement Element = null;
			int l = 0;
			TElXMLDOMElement ExtensionsNode = null;
			TElXMLDOMElement XmlElement = null;
			TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AffiliationDescriptor");
			// validUntil and cacheDuration are exclusive on output. A set ValidUntil is written
			// and CacheDuration is ignored; only when ValidUntil equals EmptyDateTime is a
			// non-empty CacheDuration written.
			if (!SBUtils.__Global.DateTimeEquals(FValidUntil, SBUtils.__Global.EmptyDateTime()))
			{
				result.SetAttribute("validUntil", SBXMLSAMLCore.__Global.DateTimeToString(FValidUntil));
			}
			else
			{
				string s11 = FCacheDuration;
				int len;
				if (s11 != null)
				{
					len = s11.Length;
				}
				else
				{
					len = 0;
				}
				if (len > 0)
				{
					result.SetAttribute("cacheDuration", FCacheDuration);
				}
			}
			string s12 = FID;
			int len2;
			if (s12 != null)
			{
				len2 = s12.Length;
			}
			else
			{
				len2 = 0;
			}
			// ID is optional and is omitted when null or empty, while affiliationOwnerID is always
			// written, even when empty.
			if (len2 > 0)
			{
				result.SetAttribute("ID", FID);
			}
			result.SetAttribute("affiliationOwnerID", FAffiliationOwnerID);
			// The Extensions wrapper is created only when there is at least one extension, and
			// each entry saves itself into that wrapper.
			if (FExtensions.Count > 0)
			{
				ExtensionsNode = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "Extensions");
				result.AppendChild(ExtensionsNode);
				l = FExtensions.Count - 1;
				i = 0;
				if (i <= l)
				{
					l++;
					do
					{
						XmlElement = (FExtensions[i] as TElSAMLElement).SaveToXML(Document);
						ExtensionsNode.AppendChild(XmlElement);
						i++;
					}
					while (i != l);
				}
			}
			// An empty member list is rejected because the element requires at least one
			// AffiliateMember.
			if (FAffiliateMembers.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			l = FAffiliateMembers.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					Element = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AffiliateMember");
					Element.TextContent = FAffiliateMembers[i];
					result.AppendChild(Element);
					i++;
				}
				while (i != l);
			}
			l = FKeyDescriptors.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					Element = (FKeyDescriptors[i] as TElSAMLElement).SaveToXML(Document);
					result.AppendChild(Element);
					i++;
				}
				while (i != l);
			}
			// Protect runs after every child is appended, so it works on the complete element. It
			// is skipped when Signed is false or when the handler is not a
			// TElSAMLSignatureHandler.
			if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler)
			{
				FHandler.Protect(Document, result);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAffiliationDescriptorElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}

		/// <summary>
		/// Setting Signed only marks the element for signing on the next SaveToXML; it neither
		/// creates nor removes FSignature.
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

		/// <summary>
		/// Writes go through SetAffiliationOwnerID, so values longer than 1024 characters are
		/// rejected.
		/// </summary>
		public string AffiliationOwnerID
		{
			get
			{
				return FAffiliationOwnerID;
			}
			set
			{
				SetAffiliationOwnerID(value);
			}
		}

		/// <summary>
		/// ID has no length or format check; an empty value keeps the ID attribute out of SaveToXML
		/// output.
		/// </summary>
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

		/// <summary>
		/// Assigning EmptyDateTime clears the value, which lets SaveToXML fall back to writing
		/// CacheDuration.
		/// </summary>
		public DateTime ValidUntil
		{
			get
			{
				return FValidUntil;
			}
			set
			{
				FValidUntil = value;
			}
		}

		public string CacheDuration
		{
			get
			{
				return FCacheDuration;
			}
			set
			{
				FCacheDuration = value;
			}
		}

		/// <summary>
		/// Read-only; it is not null only after a load has found a Signature child.
		/// </summary>
		public TElXMLSignature Signature
		{
			get
			{
				return FSignature;
			}
		}

		/// <summary>
		/// These getters return the live internal lists. Items added through them are written by
		/// SaveToXML and passed to FreeList by Cleanup.
		/// </summary>
		public ArrayList Extensions
		{
			get
			{
				return FExtensions;
			}
		}

		public TElStringList AffiliateMembers
		{
			get
			{
				return FAffiliateMembers;
			}
		}

		public ArrayList KeyDescriptors
		{
			get
			{
				return FKeyDescriptors;
			}
		}
	}

	/// <summary>
	/// Holds an AuthnAuthorityDescriptor role: at least one AuthnQueryService endpoint, plus
	/// optional AssertionIDRequestService endpoints and NameIDFormat strings, on top of the
	/// role-descriptor content.
	/// </summary>
	public class TElSAMLAuthnAuthorityDescriptorElement : TElSAMLRoleDescriptorElement
	{
		protected ArrayList FAuthnQueryServices;

		protected ArrayList FAssertionIDRequestServices;

		protected TElStringList FNameIDFormats;

		/// <summary>
		/// Keeps the list objects so they can be refilled after Clear; the endpoint lists go to
		/// FreeList and the format strings are cleared.
		/// </summary>
		private void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(FAuthnQueryServices);
			SBXMLSAMLCore.__Global.FreeList(FAssertionIDRequestServices);
			FNameIDFormats.Clear();
		}

		/// <summary>
		/// FElementName is set to the local name that the role-descriptor base class works with.
		/// </summary>
		public TElSAMLAuthnAuthorityDescriptorElement() : base()
		{
			FElementName = "AuthnAuthorityDescriptor";
			FAuthnQueryServices = new ArrayList();
			FAssertionIDRequestServices = new ArrayList();
			FNameIDFormats = new TElStringList();
		}

		/// <summary>
		/// Cleanup runs while the lists still exist; after that the containers are freed and set to
		/// null before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			object tempRef_FAuthnQueryServices = FAuthnQueryServices;
			SBUtils.__Global.FreeAndNil(ref tempRef_FAuthnQueryServices);
			FAuthnQueryServices = (ArrayList)tempRef_FAuthnQueryServices;
			object tempRef_FAssertionIDRequestServices = FAssertionIDRequestServices;
			SBUtils.__Global.FreeAndNil(ref tempRef_FAssertionIDRequestServices);
			FAssertionIDRequestServices = (ArrayList)tempRef_FAssertionIDRequestServices;
			object tempRef_FNameIDFormats = FNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref tempRef_FNameIDFormats);
			FNameIDFormats = (TElStringList)tempRef_FNameIDFormats;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// The base class LoadFromXML runs first, and then three child lists are collected in
		/// order. Each query gets a fresh namespace map and node set, which are freed in its
		/// finally block. No AuthnQueryService child throws 725009, while the
		/// AssertionIDRequestService and NameIDFormat queries are optional and may leave their
		/// lists empty.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			int i = 0;
			int l = 0;
			TElXMLNamespaceMap namespaceMap = new TElXMLNamespaceMap();
			TElXMLNodeSet Items = null;
			TElSAMLElement XmlElement = null;
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:AuthnQueryService", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							XmlElement = new TElSAMLAuthnQueryServiceElement();
							XmlElement.LoadFromXML((TElXMLDOMElement)Items.get_NodeDefault(i));
							FAuthnQueryServices.Add(XmlElement);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items);
				Items = (TElXMLNodeSet)tempRef_Items;
				object tempRef_namespaceMap = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap;
			}
			// The required-endpoint check comes after the query objects are freed, so a rejection
			// does not leave them allocated.
			if (FAuthnQueryServices.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			namespaceMap = new TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:AssertionIDRequestService", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							XmlElement = new TElSAMLAssertionIDRequestServiceElement();
							XmlElement.LoadFromXML((TElXMLDOMElement)Items.get_NodeDefault(i));
							FAssertionIDRequestServices.Add(XmlElement);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items2 = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items2);
				Items = (TElXMLNodeSet)tempRef_Items2;
				object tempRef_namespaceMap2 = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap2);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap2;
			}
			namespaceMap = new TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:NameIDFormat", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							// NameIDFormat text is stored as it appears, with no length check.
							FNameIDFormats.Add(((TElXMLDOMElement)Items.get_NodeDefault(i)).TextContent);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items3 = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items3);
				Items = (TElXMLNodeSet)tempRef_Items3;
				object tempRef_namespaceMap3 = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap3);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap3;
			}
		}

		/// <summary>
		/// Appends this role's children to the element built by the base class, in the order
		/// AuthnQueryService, AssertionIDRequestService, NameIDFormat. An empty AuthnQueryServices
		/// list throws 725009 after the base element has already been built.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			int i = 0;
			int l = 0;
			TElXMLDOMElement XmlElement = null;
			TElXMLDOMElement Element = null;
			TElXMLDOMElement SvcExt = base.SaveToXML(Document, Formatter);
			if (FAuthnQueryServices.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			l = FAuthnQueryServices.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					XmlElement = (FAuthnQueryServices[i] as TElSAMLElement).SaveToXML(Document);
					SvcExt.AppendChild(XmlElement);
					i++;
				}
				while (i != l);
			}
			l = FAssertionIDRequestServices.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					XmlElement = (FAssertionIDRequestServices[i] as TElSAMLElement).SaveToXML(Document);
					SvcExt.AppendChild(XmlElement);
					i++;
				}
				while (i != l);
			}
			l = FNameIDFormats.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					Element = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "NameIDFormat");
					Element.TextContent = FNameIDFormats[i];
					SvcExt.AppendChild(Element);
					i++;
				}
				while (i != l);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && SvcExt != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAuthnAuthorityDescriptorElement", "SaveToXML", "Result: " + SvcExt.InnerXML);
			}
			return SvcExt;
		}

		public ArrayList AuthnQueryServices
		{
			get
			{
				return FAuthnQueryServices;
			}
		}

		public ArrayList AssertionIDRequestServices
		{
			get
			{
				return FAssertionIDRequestServices;
			}
		}

		public TElStringList NameIDFormats
		{
			get
			{
				return FNameIDFormats;
			}
		}
	}

	/// <summary>
	/// Holds a PDPDescriptor role: at least one AuthzService endpoint, plus optional
	/// AssertionIDRequestService endpoints and NameIDFormat strings, on top of the role-descriptor
	/// content.
	/// </summary>
	public class TElSAMLPDPDescriptorElement : TElSAMLRoleDescriptorElement
	{
		protected ArrayList FAuthzServices;

		protected ArrayList FAssertionIDRequestServices;

		protected TElStringList FNameIDFormats;

		private void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(FAuthzServices);
			SBXMLSAMLCore.__Global.FreeList(FAssertionIDRequestServices);
			FNameIDFormats.Clear();
		}

		public TElSAMLPDPDescriptorElement() : base()
		{
			// FElementName is set to the local name that the role-descriptor base class works
			// with.
			FElementName = "PDPDescriptor";
			FAuthzServices = new ArrayList();
			FAssertionIDRequestServices = new ArrayList();
			FNameIDFormats = new TElStringList();
		}

		/// <summary>
		/// Cleanup runs while the lists still exist; after that the containers are freed and set to
		/// null before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			object tempRef_FAuthzServices = FAuthzServices;
			SBUtils.__Global.FreeAndNil(ref tempRef_FAuthzServices);
			FAuthzServices = (ArrayList)tempRef_FAuthzServices;
			object tempRef_FAssertionIDRequestServices = FAssertionIDRequestServices;
			SBUtils.__Global.FreeAndNil(ref tempRef_FAssertionIDRequestServices);
			FAssertionIDRequestServices = (ArrayList)tempRef_FAssertionIDRequestServices;
			object tempRef_FNameIDFormats = FNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref tempRef_FNameIDFormats);
			FNameIDFormats = (TElStringList)tempRef_FNameIDFormats;
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Follows the same sequence as the authentication-authority descriptor, with AuthzService
		/// as the required list: an element without an AuthzService child throws 725009 once the
		/// first query's objects are freed.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			int i = 0;
			int l = 0;
			TElXMLNamespaceMap namespaceMap = new TElXMLNamespaceMap();
			TElXMLNodeSet Items = null;
			TElSAMLElement XmlElement = null;
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:AuthzService", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							XmlElement = new TElSAMLAuthzServiceElement();
							XmlElement.LoadFromXML((TElXMLDOMElement)Items.get_NodeDefault(i));
							FAuthzServices.Add(XmlElement);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items);
				Items = (TElXMLNodeSet)tempRef_Items;
				object tempRef_namespaceMap = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap;
			}
			if (FAuthzServices.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			namespaceMap = new TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:AssertionIDRequestService", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							XmlElement = new TElSAMLAssertionIDRequestServiceElement();
							XmlElement.LoadFromXML((TElXMLDOMElement)Items.get_NodeDefault(i));
							FAssertionIDRequestServices.Add(XmlElement);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items2 = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items2);
				Items = (TElXMLNodeSet)tempRef_Items2;
				object tempRef_namespaceMap2 = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap2);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap2;
			}
			namespaceMap = new TElXMLNamespaceMap();
			try
			{
				namespaceMap.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
				Items = Element.SelectNodes("md:NameIDFormat", namespaceMap);
				if (Items != null)
				{
					l = Items.Count - 1;
					i = 0;
					if (i <= l)
					{
						l++;
						do
						{
							// NameIDFormat text is stored as it appears, with no length check.
							FNameIDFormats.Add(((TElXMLDOMElement)Items.get_NodeDefault(i)).TextContent);
							i++;
						}
						while (i != l);
					}
				}
			}
			finally
			{
				object tempRef_Items3 = Items;
				SBUtils.__Global.FreeAndNil(ref tempRef_Items3);
				Items = (TElXMLNodeSet)tempRef_Items3;
				object tempRef_namespaceMap3 = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref tempRef_namespaceMap3);
				namespaceMap = (TElXMLNamespaceMap)tempRef_namespaceMap3;
			}
		}

		/// <summary>
		/// Appends AuthzService, AssertionIDRequestService and NameIDFormat children, in that
		/// order, to the element built by the base class. An empty AuthzServices list throws 725009
		/// after the base element has been built.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			int i = 0;
			int l = 0;
			TElXMLDOMElement XmlElement = null;
			TElXMLDOMElement Element = null;
			TElXMLDOMElement SvcExt = base.SaveToXML(Document, Formatter);
			if (FAuthzServices.Count < 1)
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			l = FAuthzServices.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					XmlElement = (FAuthzServices[i] as TElSAMLElement).SaveToXML(Document);
					SvcExt.AppendChild(XmlElement);
					i++;
				}
				while (i != l);
			}
			l = FAssertionIDRequestServices.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					XmlElement = (FAssertionIDRequestServices[i] as TElSAMLElement).SaveToXML(Document);
					SvcExt.AppendChild(XmlElement);
					i++;
				}
				while (i != l);
			}
			l = FNameIDFormats.Count - 1;
			i = 0;
			if (i <= l)
			{
				l++;
				do
				{
					Element = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "NameIDFormat");
					Element.TextContent = FNameIDFormats[i];
					SvcExt.AppendChild(Element);
					i++;
				}
				while (i != l);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && SvcExt != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLPDPDescriptorElement", "SaveToXML", "Result: " + SvcExt.InnerXML);
			}
			return SvcExt;
		}

		public ArrayList AuthzServices
		{
			get
			{
				return FAuthzServices;
			}
		}

		public ArrayList AssertionIDRequestServices
		{
			get
			{
				return FAssertionIDRequestServices;
			}
		}

		public TElStringList NameIDFormats
		{
			get
			{
				return FNameIDFormats;
			}
		}
	}

	/// <summary>
	/// Holds an AdditionalMetadataLocation: a required namespace attribute plus the location, which
	/// is kept as the base class's text value.
	/// </summary>
	public class TElSAMLAdditionalMetadataLocationElement : TElSAMLElement
	{
		protected string FNamespace;

		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FNamespace);
		}

		public TElSAMLAdditionalMetadataLocationElement() : base()
		{
			FNamespace = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Rejects a null element with 725003, and a different local name or a missing namespace
		/// attribute with 725009. Only the namespace attribute is copied into a field; the location
		/// is read through GetTextValue.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAdditionalMetadataLocationElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "AdditionalMetadataLocation")
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
			TElXMLDOMNode Attribute = Element.Attributes.GetNamedItem("namespace");
			if (Attribute != null)
			{
				FNamespace = ((TElXMLDOMAttr)Attribute).Value;
			}
			else
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
		}

		/// <summary>
		/// Creates a new AdditionalMetadataLocation element in Document and returns it without
		/// appending it anywhere.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAdditionalMetadataLocationElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", "AdditionalMetadataLocation");
			// namespace is always written, even when empty. The location text comes from the base
			// class text value.
			result.SetAttribute("namespace", FNamespace);
			result.InnerXML = GetTextValue();
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLAdditionalMetadataLocationElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}

		/// <summary>
		/// _Namespace has no validation; SaveToXML writes whatever value it holds.
		/// </summary>
		public string _Namespace
		{
			get
			{
				return FNamespace;
			}
			set
			{
				FNamespace = value;
			}
		}

		/// <summary>
		/// Read-only; it returns the same base-class text value that SaveToXML writes as the
		/// element content.
		/// </summary>
		public string URI
		{
			get
			{
				return GetTextValue();
			}
		}
	}
}
