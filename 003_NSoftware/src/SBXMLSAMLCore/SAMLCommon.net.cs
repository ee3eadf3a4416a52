/*
 * These classes turn SAML 2.0 assertion-namespace XML (AuthnContext, AttributeStatement, Evidence,
 * NameID and SubjectConfirmation) into objects and back again. Each LoadFromXML shown rejects a
 * null element or a wrong local name. It then calls Clear, so the private Cleanup frees children
 * and strings left from earlier use, records the source in FXMLElement, and fills fields from
 * attributes and child elements. Child objects it creates parse their own subtrees. SaveToXML goes
 * the other way: it builds a new element in the given document and appends whatever the owned
 * children's SaveToXML returns. Clear reuses Cleanup but keeps list containers for reloading,
 * while Destroy also frees them.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBLists;
using SBDumper;

namespace SBXMLSAMLCore
{
	/// <summary>
	/// Holds an authentication context: optional authenticating authority strings, a class
	/// reference, a declaration kept as raw XML, and a declaration reference. The declaration
	/// object and the authority list are owned by this instance.
	/// </summary>
	public class TElSAMLAuthnContextElement : TElSAMLElement
	{
		/// <summary>
		/// Set to sacV1 on load when an AuthnContextClassRef child exists, otherwise sacV2;
		/// SaveToXML writes the class reference only for sacV1, whatever FAuthnContextClassRef
		/// holds.
		/// </summary>
		protected TSBSAMLAuthnContextChoice FChoice;
		protected string FAuthnContextClassRef;
		/// <summary>
		/// Wraps the loaded AuthnContextDecl element without parsing it; Cleanup frees whatever
		/// object is held here.
		/// </summary>
		protected TElSAMLElement FAuthnContextDecl;
		protected string FAuthnContextDeclRef;
		protected SBStringList.TElStringList FAuthenticatingAuthorities;
		
		/// <summary>
		/// Frees the declaration and empties the authority list but keeps the list object itself,
		/// so Clear followed by a new load can reuse it.
		/// </summary>
		private void Cleanup()
		{
			object TempObject;
			TempObject = FAuthnContextDecl;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FAuthnContextDecl = (TElSAMLElement)TempObject;
			SBUtils.__Global.ReleaseString(ref FAuthnContextClassRef);
			SBUtils.__Global.ReleaseString(ref FAuthnContextDeclRef);
			FAuthenticatingAuthorities.Clear();
		}
		
		public TElSAMLAuthnContextElement()
			: base()
		{
			FAuthenticatingAuthorities = new SBStringList.TElStringList();
			// With sacV2 as the default, a newly built element saves no AuthnContextClassRef until
			// Choice is set to sacV1.
			FChoice = TSBSAMLAuthnContextChoice.sacV2;
			FAuthnContextClassRef = SBStrUtils.__Global.EmptyString;
			FAuthnContextDeclRef = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			TElSAMLAuthnContextElement self = this;
			self.Cleanup();
			object TempObject;
			// The list container is freed only here, after Cleanup has emptied it; Clear leaves it
			// in place.
			TempObject = FAuthenticatingAuthorities;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FAuthenticatingAuthorities = (SBStringList.TElStringList)TempObject;
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLAuthnContextElement self = this;
			self.Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Tracing runs only when a dumper exists with a non-zero level; the null check here
			// means a null element is not traced and then hits the exception below.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Element != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnContextElement", "LoadFromXML", String.Concat("Element: ", Element.InnerXML));

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "AuthnContext")
				throw new EElSAMLError(725009, "Invalid XML element.");
			// Clear runs before FXMLElement is assigned so objects from a previous load are
			// released first and the new source element is what remains recorded.
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLNamespaceMap NSMap;
			SBXMLCore.TElXMLNodeSet NodeList;
			NSMap = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				// Binding the "saml" prefix lets the XPath below match only
				// AuthenticatingAuthority children in the SAML 2.0 assertion namespace.
				NSMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
				NodeList = Element.SelectNodes("saml:AuthenticatingAuthority", NSMap);
				try
				{
					if (NodeList != null)
					{
						int i;
						int stop;
						// Counted loop: stop starts at Count - 1, the body is skipped when that is
						// below zero, and otherwise stop is raised to Count; with 3 nodes i runs
						// 0, 1, 2 and stops at 3.
						stop = NodeList.Count - 1;
						i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								// Authority texts are appended in document order, after Clear
								// emptied the list.
								FAuthenticatingAuthorities.Add((NodeList[i] as SBXMLCore.TElXMLDOMElement).TextContent);
								i++;
							} while (i != stop);
						}
					}
				}
				finally
				{
					// The node set is freed in this finally even if an Add throws, and the
					// namespace map in the outer finally, so neither outlives the call.
					object TempObject;
					TempObject = NodeList;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					NodeList = (SBXMLCore.TElXMLNodeSet)TempObject;
				}
			}
			finally
			{
				object TempObject;
				TempObject = NSMap;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				NSMap = (SBXMLCore.TElXMLNamespaceMap)TempObject;
			}
			SBXMLCore.TElXMLDOMElement AuthnContextElement;
			SBXMLCore.TElXMLDOMElement AuthnContextDeclElement;
			// Only the presence of the class reference child decides the choice; its text becomes
			// FAuthnContextClassRef.
			AuthnContextElement = __Global.SamlFindChildElement(Element, "AuthnContextClassRef", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (AuthnContextElement != null)
			{
				FChoice = TSBSAMLAuthnContextChoice.sacV1;
				FAuthnContextClassRef = AuthnContextElement.TextContent;
			}
			else
			{
				FChoice = TSBSAMLAuthnContextChoice.sacV2;
			}
			// Declaration and declaration reference are looked up independently, so both are kept
			// when the XML holds both.
			AuthnContextElement = __Global.SamlFindChildElement(Element, "AuthnContextDecl", "urn:oasis:names:tc:SAML:2.0:assertion");
			AuthnContextDeclElement = __Global.SamlFindChildElement(Element, "AuthnContextDeclRef", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (AuthnContextElement != null)
			{
				// The generic element only points at the DOM node; SaveToXML later copies that
				// node rather than rebuilding it.
				FAuthnContextDecl = new TElSAMLElement();
				FAuthnContextDecl.XMLElement = AuthnContextElement;
			}
			if (AuthnContextDeclElement != null)
			{
				FAuthnContextDeclRef = AuthnContextDeclElement.TextContent;
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnContextElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement TmpElement;
			int i;
			// Children are written in a fixed order: authorities, class reference (sacV1 only),
			// declaration, declaration reference.
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnContext");
			int stop = FAuthenticatingAuthorities.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					TmpElement = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthenticatingAuthority");
					TmpElement.TextContent = FAuthenticatingAuthorities[i];
					Result.AppendChild(TmpElement);
					i++;
				} while (i != stop);
			}
			if (FChoice == TSBSAMLAuthnContextChoice.sacV1)
			{
				TmpElement = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnContextClassRef");
				TmpElement.TextContent = FAuthnContextClassRef;
				Result.AppendChild(TmpElement);
			}
			if (FAuthnContextDecl != null)
			{
				// A deep clone into Result's owner document lets a declaration loaded from another
				// document be appended here; it needs FAuthnContextDecl.XMLElement to be set.
				TmpElement = FAuthnContextDecl.XMLElement.CloneNode(true, Result.OwnerDocument) as SBXMLCore.TElXMLDOMElement;
				Result.AppendChild(TmpElement);
			}
			// The declaration reference is written only when non-empty, so an empty string and
			// "none" save the same way.
			if (FAuthnContextDeclRef != SBStrUtils.__Global.EmptyString)
			{
				TmpElement = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnContextDeclRef");
				TmpElement.TextContent = FAuthnContextDeclRef;
				Result.AppendChild(TmpElement);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnContextElement", "SaveToXML", "Result: " + Result.InnerXML);

			return Result;
		}
		
		/// <summary>
		/// Set this to sacV1 for a manually built context whose AuthnContextClassRef should be
		/// saved.
		/// </summary>
		public TSBSAMLAuthnContextChoice Choice
		{
			get
			{
				return FChoice;
			}
			set
			{
				FChoice = value;
			}
		}
		
		public string AuthnContextClassRef
		{
			get
			{
				return FAuthnContextClassRef;
			}
			set
			{
				FAuthnContextClassRef = value;
			}
		}
		
		/// <summary>
		/// The setter only stores the reference; whatever object is held when Clear, Destroy or the
		/// next load runs is the one Cleanup frees.
		/// </summary>
		public TElSAMLElement AuthnContextDecl
		{
			get
			{
				return FAuthnContextDecl;
			}
			set
			{
				FAuthnContextDecl = value;
			}
		}
		
		public string AuthnContextDeclRef
		{
			get
			{
				return FAuthnContextDeclRef;
			}
			set
			{
				FAuthnContextDeclRef = value;
			}
		}
		
		/// <summary>
		/// Read-only; callers edit the returned list in place, and Clear or a new load empties it.
		/// </summary>
		public SBStringList.TElStringList AuthenticatingAuthorities
		{
			get
			{
				return FAuthenticatingAuthorities;
			}
		}
	}

	/// <summary>
	/// Holds the attributes of a statement, plain or encrypted, in document order; every object in
	/// FAttributes is owned and freed by this instance.
	/// </summary>
	public class TElSAMLAttributeStatementElement : TElSAMLStatementAbstractType
	{
		protected SBLists.ArrayList FAttributes;
		
		/// <summary>
		/// Each attribute object is freed and then the list is emptied; FreeAndNil sets only the
		/// local copy to nil, which is why Clear on the list must follow.
		/// </summary>
		private void Cleanup()
		{
			int i;
			object TempObject;
			TElSAMLAttributeType Attr;
			int stop = FAttributes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					Attr = FAttributes[i] as TElSAMLAttributeType;
					TempObject = Attr;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					Attr = (TElSAMLAttributeType)TempObject;
					i++;
				} while (i != stop);
			}
			FAttributes.Clear();
		}
		
		/// <summary>
		/// An out-of-range index returns null instead of throwing, and the indexer passes that
		/// behaviour on.
		/// </summary>
		protected TElSAMLAttributeType GetAttribute(int Index)
		{
			if ((Index < 0) || (Index >= FAttributes.Count))
				return null;
			return FAttributes[Index] as TElSAMLAttributeType;
		}
		
		protected int GetAttributeCount()
		{
			return FAttributes.Count;
		}
		
		public TElSAMLAttributeStatementElement()
			: base()
		{
			FAttributes = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElSAMLAttributeStatementElement self = this;
			self.Cleanup();
			object TempObject;
			TempObject = FAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FAttributes = (SBLists.ArrayList)TempObject;
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLAttributeStatementElement self = this;
			self.Cleanup();
			base.Clear();
		}
		
		/// <summary>
		/// Non-element children and elements outside the SAML 2.0 assertion namespace are skipped;
		/// any other local name in that namespace throws, leaving attributes parsed so far in the
		/// list.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			TElSAMLAttributeType Attr;
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "AttributeStatement")
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Node;
			Node = Element.FirstChild;
			while (Node != null)
			{
				if ((Node is SBXMLCore.TElXMLDOMElement) && Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")
				{
					if (Node.LocalName == "Attribute")
					{
						// The concrete attribute class is chosen by local name: Attribute gives a
						// plain attribute, EncryptedAttribute an encrypted one.
						Attr = new TElSAMLAttributeElement();
					}
					else
						if (Node.LocalName == "EncryptedAttribute")
					{
						Attr = new TElSAMLEncryptedAttributeElement();
					}
					else throw new EElSAMLError(725009, "Invalid XML element.");
					// If the child's LoadFromXML throws, the new object is never added to the
					// list.
					Attr.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
					FAttributes.Add(Attr);
				}
				Node = Node.NextSibling;
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeStatementElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement TmpElement;
			int i;
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AttributeStatement");
			int stop = FAttributes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// Each attribute serializes itself into the same document with the same
					// formatter, keeping list order.
					TmpElement = (FAttributes[i] as TElSAMLAttributeType).SaveToXML(Document, Formatter);
					Result.AppendChild(TmpElement);
					i++;
				} while (i != stop);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeStatementElement", "SaveToXML", "Result: " + Result.InnerXML);

			return Result;
		}
		
		/// <summary>
		/// Returns the new index; the list takes ownership, so the attribute is freed on Clear or
		/// Destroy.
		/// </summary>
		public int AddAttribute(TElSAMLAttributeType Attr)
		{
			int Result = FAttributes.Add(Attr);
			return Result;
		}
		
		/// <summary>
		/// Removes the entry without freeing the object; an out-of-range index is ignored. Read it
		/// through the indexer first if the object must still be freed.
		/// </summary>
		public void RemoveAttribute(int Index)
		{
			if ((Index < 0) || (Index >= FAttributes.Count))
				return;
			FAttributes.RemoveAt(Index);
		}
		
		/// <summary>
		/// IndexerName makes the indexer appear as "Attributes" to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public TElSAMLAttributeType this[int Index]
		{
			get
			{
				return GetAttribute(Index);
			}
		}
		
		public int AttributeCount
		{
			get
			{
				return GetAttributeCount();
			}
		}
	}

	/// <summary>
	/// Holds the assertions or assertion references of an Evidence element in document order; all
	/// list entries are owned and freed by this instance.
	/// </summary>
	public class TElSAMLEvidenceElement : TElSAMLElement
	{
		protected SBLists.ArrayList FAssertions;
		
		private void Cleanup()
		{
			object TempObject;
			TElSAMLAssertionType Assrt;
			int i;
			int stop = FAssertions.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					Assrt = FAssertions[i] as TElSAMLAssertionType;
					TempObject = Assrt;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					Assrt = (TElSAMLAssertionType)TempObject;
					i++;
				} while (i != stop);
			}
			FAssertions.Clear();
		}
		
		protected TElSAMLAssertionType GetAssertion(int Index)
		{
			if ((Index < 0) || (Index >= FAssertions.Count))
				return null;
			return FAssertions[Index] as TElSAMLAssertionType;
		}
		
		protected int GetAssertionCount()
		{
			return FAssertions.Count;
		}
		
		public TElSAMLEvidenceElement()
			: base()
		{
			FAssertions = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			TElSAMLEvidenceElement self = this;
			self.Cleanup();
			object TempObject;
			TempObject = FAssertions;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FAssertions = (SBLists.ArrayList)TempObject;
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLEvidenceElement self = this;
			self.Cleanup();
			base.Clear();
		}
		
		/// <summary>
		/// Parsing follows the same pattern as the attribute statement: only SAML 2.0 namespace
		/// element children count, and an unknown local name there throws.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Element != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEvidenceElement", "LoadFromXML", "Element: " + Element.InnerXML);

			TElSAMLAssertionType Assrt;
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "Evidence")
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Node;
			Node = Element.FirstChild;
			while (Node != null)
			{
				if ((Node is SBXMLCore.TElXMLDOMElement) && Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")
				{
					// Four child names map to four assertion classes: ID reference, URI reference,
					// full assertion and encrypted assertion.
					if (Node.LocalName == "AssertionIDRef")
					{
						Assrt = new TElSAMLAssertionIDRefElement();
					}
					else
						if (Node.LocalName == "AssertionURIRef")
					{
						Assrt = new TElSAMLAssertionURIRefElement();
					}
					else
						if (Node.LocalName == "Assertion")
					{
						Assrt = new TElSAMLAssertionElement();
					}
					else
						if (Node.LocalName == "EncryptedAssertion")
					{
						Assrt = new TElSAMLEncryptedAssertionElement();
					}
					else throw new EElSAMLError(725009, "Invalid XML element.");
					Assrt.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
					FAssertions.Add(Assrt);
				}
				Node = Node.NextSibling;
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEvidenceElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement TmpElement;
			int i;
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Evidence");
			int stop = FAssertions.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// Each assertion writes itself with the shared document and formatter, so
					// order in the list is order in the output.
					TmpElement = (FAssertions[i] as TElSAMLAssertionType).SaveToXML(Document, Formatter);
					Result.AppendChild(TmpElement);
					i++;
				} while (i != stop);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEvidenceElement", "SaveToXML", "Result: " + Result.InnerXML);

			return Result;
		}
		
		/// <summary>
		/// The list takes ownership of the assertion and returns its index.
		/// </summary>
		public int AddAssertion(TElSAMLAssertionType Assertion)
		{
			int Result = FAssertions.Add(Assertion);
			return Result;
		}
		
		/// <summary>
		/// Drops the entry without freeing it; an out-of-range index does nothing.
		/// </summary>
		public void RemoveAssertion(int Index)
		{
			if ((Index < 0) || (Index >= FAssertions.Count))
				return;
			FAssertions.RemoveAt(Index);
		}
		
		/// <summary>
		/// Returns the internal list itself, not a copy; changes made through it affect this
		/// object, and its entries are still freed by Cleanup.
		/// </summary>
		public SBLists.ArrayList GetAssertions()
		{
			SBLists.ArrayList Result = FAssertions;
			return Result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("Assertions")]
		public TElSAMLAssertionType this[int Index]
		{
			get
			{
				return GetAssertion(Index);
			}
		}
		
		public int AssertionCount
		{
			get
			{
				return GetAssertionCount();
			}
		}
	}

	/// <summary>
	/// Common base for SAML identifier elements; CompareTo throws here unless a subclass overrides
	/// it, as TElSAMLNameIDElement does.
	/// </summary>
	public class TElSAMLID : TElSAMLElement
	{
		
		public virtual bool CompareTo(TElSAMLID Other)
		{
			throw new EElSAMLError("Not implemented");
		}
		
		/// <summary>
		/// Factory keyed on an exact, case-sensitive local name; any name other than the three
		/// listed returns null, so callers must check the result.
		/// </summary>
		public static TElSAMLID CreateByName(string Name)
		{
			TElSAMLID Result;
			if (Name == "BaseID")
			{
				Result = new TElSAMLBaseIDElement();
			}
			else
				if (Name == "NameID")
			{
				Result = new TElSAMLNameIDElement();
			}
			else
				if (Name == "EncryptedID")
			{
				Result = new TElSAMLEncryptedIDElement();
			}
			else
			{
				Result = null;
			}
			return Result;
		}
		
		public TElSAMLID()
			: base()
		{
		}
		
	}
	
	/// <summary>
	/// Name identifier element; it loads from either of two element names but always saves under
	/// FElementName.
	/// </summary>
	public class TElSAMLNameIDElement : TElSAMLID
	{
		/// <summary>
		/// FElementName and FAltElementName are set by the constructor and left alone by Cleanup,
		/// so Clear does not change which names LoadFromXML accepts; only Destroy releases them.
		/// </summary>
		protected string FElementName;
		protected string FAltElementName;
		protected string FValue;
		protected string FNameQualifier;
		protected string FSPNameQualifier;
		protected string FFormat;
		protected string FSPProvidedID;
		
		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FNameQualifier);
			SBUtils.__Global.ReleaseString(ref FSPNameQualifier);
			SBUtils.__Global.ReleaseString(ref FFormat);
			SBUtils.__Global.ReleaseString(ref FSPProvidedID);
		}
		
		public TElSAMLNameIDElement()
			: base()
		{
			FElementName = "NameID";
			FAltElementName = "NameIdentifier";
			// Default format used when nothing else is set; LoadFromXML restores it when the
			// Format attribute is missing.
			FFormat = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
			FValue = SBStrUtils.__Global.EmptyString;
			FNameQualifier = SBStrUtils.__Global.EmptyString;
			FSPNameQualifier = SBStrUtils.__Global.EmptyString;
			FSPProvidedID = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			TElSAMLNameIDElement self = this;
			self.Cleanup();
			SBUtils.__Global.ReleaseString(ref FElementName);
			SBUtils.__Global.ReleaseString(ref FAltElementName);
			base.Destroy();
		}
		
		/// <summary>
		/// Throws unless Other is a name identifier, then lets the base copy its state before
		/// replacing every string here, including both element names. .NET strings are immutable,
		/// so sharing them between the two objects is fine.
		/// </summary>
		public override void Assign(TElSAMLElement Other)
		{
			TElSAMLNameIDElement self = this;
			TElSAMLNameIDElement TheOther;
			if (!(Other is TElSAMLNameIDElement))
				throw new EElSAMLError("Invalid type cast");
			base.Assign(Other);
			self.Cleanup();
			TheOther = Other as TElSAMLNameIDElement;
			FElementName = TheOther.FElementName;
			FAltElementName = TheOther.FAltElementName;
			FValue = TheOther.FValue;
			FNameQualifier = TheOther.FNameQualifier;
			FSPNameQualifier = TheOther.FSPNameQualifier;
			FFormat = TheOther.FFormat;
			FSPProvidedID = TheOther.FSPProvidedID;
		}
		
		public override void Clear()
		{
			TElSAMLNameIDElement self = this;
			self.Cleanup();
			base.Clear();
		}
		
		/// <summary>
		/// Returns false for null or any other ID type, since "is" fails on both. Otherwise it does
		/// an ordinal, case-sensitive compare of value, both qualifiers, format and SP-provided ID;
		/// element names are not compared.
		/// </summary>
		public override bool CompareTo(TElSAMLID Other)
		{
			TElSAMLNameIDElement TheOther;
			bool Result = false;
			if (!(Other is TElSAMLNameIDElement))
				return Result;
			TheOther = Other as TElSAMLNameIDElement;
			Result = ((((FValue == TheOther.FValue) && (FNameQualifier == TheOther.FNameQualifier)) && (FSPNameQualifier == TheOther.FSPNameQualifier)) && (FFormat == TheOther.FFormat)) && (FSPProvidedID == TheOther.FSPProvidedID);
			return Result;
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Element != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLNameIDElement", "LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// Either name is accepted, so a NameIdentifier element loads into the same object as a
			// NameID.
			if ((Element.LocalName != FElementName) && (Element.LocalName != FAltElementName))
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Attr;
			// Missing attributes leave the corresponding field as Cleanup left it.
			Attr = Element.Attributes.GetNamedItem("NameQualifier");
			if (Attr != null)
				FNameQualifier = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
			Attr = Element.Attributes.GetNamedItem("SPNameQualifier");
			if (Attr != null)
				FSPNameQualifier = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
			// Format is reset explicitly when absent, so a reload never keeps a format from
			// earlier data.
			Attr = Element.Attributes.GetNamedItem("Format");
			if (Attr != null)
				FFormat = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
			else
				FFormat = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
			Attr = Element.Attributes.GetNamedItem("SPProvidedID");
			if (Attr != null)
				FSPProvidedID = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
			// The identifier value is the element's whole text content.
			FValue = Element.TextContent;
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLNameIDElement", "SaveToXML", "Document: " + Document.InnerXML);

			// Output always uses FElementName in the SAML 2.0 namespace, so an element loaded as
			// NameIdentifier is saved as NameID.
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", FElementName);
			if (FNameQualifier != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("NameQualifier", FNameQualifier);
			if (FSPNameQualifier != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("SPNameQualifier", FSPNameQualifier);
			// Each attribute is written only when non-empty; because Format defaults to the
			// unspecified URN, it is normally written.
			if (FFormat != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("Format", FFormat);
			if (FSPProvidedID != SBStrUtils.__Global.EmptyString)
				Result.SetAttribute("SPProvidedID", FSPProvidedID);
			Result.TextContent = FValue;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLNameIDElement", "SaveToXML", "Result: " + Result.InnerXML);

			return Result;
		}
		
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
		
		public string NameQualifier
		{
			get
			{
				return FNameQualifier;
			}
			set
			{
				FNameQualifier = value;
			}
		}
		
		public string SPNameQualifier
		{
			get
			{
				return FSPNameQualifier;
			}
			set
			{
				FSPNameQualifier = value;
			}
		}
		
		public string Format
		{
			get
			{
				return FFormat;
			}
			set
			{
				FFormat = value;
			}
		}
		
		public string SPProvidedID
		{
			get
			{
				return FSPProvidedID;
			}
			set
			{
				FSPProvidedID = value;
			}
		}
	}
	
	/// <summary>
	/// Subject confirmation with a method, an optional identifier of one of three kinds and
	/// optional confirmation data; the identifier and data objects are owned.
	/// </summary>
	public class TElSAMLSubjectConfirmationElement : TElSAMLElement
	{
		protected TElSAMLID FID;
		protected TElSAMLSubjectConfirmationDataElement FSubjectConfirmationData;
		protected string FMethod;
		
		/// <summary>
		/// Frees the data and identifier objects; this also runs on each load through Clear, so
		/// references taken earlier from ID or SubjectConfirmationData stop being usable.
		/// </summary>
		private void Cleanup()
		{
			object TempObject;
			TempObject = FSubjectConfirmationData;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FSubjectConfirmationData = (TElSAMLSubjectConfirmationDataElement)TempObject;
			TempObject = FID;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FID = (TElSAMLID)TempObject;
			SBUtils.__Global.ReleaseString(ref FMethod);
		}
		
		public override void Destroy()
		{
			TElSAMLSubjectConfirmationElement self = this;
			self.Cleanup();
			base.Destroy();
		}
		
		public override void Clear()
		{
			TElSAMLSubjectConfirmationElement self = this;
			self.Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			if (Element.LocalName != "SubjectConfirmation")
				throw new EElSAMLError(725009, "Invalid XML element.");
			Clear();
			FXMLElement = Element;
			SBXMLCore.TElXMLDOMNode Attr;
			// The Method attribute takes priority; without it, the text of a SAML 1.0
			// ConfirmationMethod child is used, and if neither exists the load throws.
			Attr = Element.Attributes.GetNamedItem("Method");
			SBXMLCore.TElXMLDOMElement TempElement;
			if (Attr != null)
			{
				FMethod = (Attr as SBXMLCore.TElXMLDOMAttr).Value;
			}
			else
			{
				TempElement = __Global.SamlFindChildElement(Element, "ConfirmationMethod", "urn:oasis:names:tc:SAML:1.0:assertion");
				if (TempElement != null)
				{
					FMethod = TempElement.InnerText("");
				}
				else throw new EElSAMLError("Missing required attribute");
			}
			// Identifier lookup goes BaseID, then NameID, then EncryptedID; only the first one
			// found is stored, and FID stays null when none is present.
			TempElement = __Global.SamlFindChildElement(Element, "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (TempElement != null)
			{
				FID = new TElSAMLBaseIDElement();
				FID.LoadFromXML(TempElement);
			}
			else
			{
				TempElement = __Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (TempElement != null)
				{
					FID = new TElSAMLNameIDElement();
					FID.LoadFromXML(TempElement);
				}
				else
				{
					TempElement = __Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
					if (TempElement != null)
					{
						FID = new TElSAMLEncryptedIDElement();
						FID.LoadFromXML(TempElement);
					}
				}
			}
			// Confirmation data is optional and, when present, parses itself from the child
			// element.
			TempElement = __Global.SamlFindChildElement(Element, "SubjectConfirmationData", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (TempElement != null)
			{
				FSubjectConfirmationData = new TElSAMLSubjectConfirmationDataElement();
				FSubjectConfirmationData.LoadFromXML(TempElement);
			}
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Document != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectConfirmationElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement TmpElement;
			SBXMLCore.TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "SubjectConfirmation");
			// Method is always written, even when empty, unlike the optional children below it.
			Result.SetAttribute("Method", FMethod);
			if (FID != null)
			{
				TmpElement = FID.SaveToXML(Document, Formatter);
				Result.AppendChild(TmpElement);
			}
			if (FSubjectConfirmationData != null)
			{
				TmpElement = FSubjectConfirmationData.SaveToXML(Document, Formatter);
				Result.AppendChild(TmpElement);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectConfirmationElement", "SaveToXML", "Result: " + Result.InnerXML);

			return Result;
		}
		
		/// <summary>
		/// The setter stores the reference only; the object held when Cleanup runs is the one
		/// freed.
		/// </summary>
		public TElSAMLID ID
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
		
		public TElSAMLSubjectConfirmationDataElement SubjectConfirmationData
		{
			get
			{
				return FSubjectConfirmationData;
			}
			set
			{
				FSubjectConfirmationData = value;
			}
		}
		
		public string _Method
		{
			get
			{
				return FMethod;
			}
			set
			{
				FMethod = value;
			}
		}
		
	}
}
