/*
 * Maps three SAML 2.0 protocol elements to and from DOM elements: the authentication query, its
 * subject-query base, and the requested authentication context. Loading and saving are layered:
 * each subclass first calls the base LoadFromXML or SaveToXML, then reads or adds its own
 * attributes and children. As a result, an authentication query also carries the Subject that its
 * base requires. Owned child objects are freed through FreeAndNil in Cleanup, which runs before
 * the base version in both Clear and Destroy. The requested context keeps its references in a
 * string list, together with a numeric comparison code and a reference kind that picks the child
 * element name on save.
 */
using System;
using SBDumper;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol
{
	/// <summary>
	/// An AuthnQuery request. On top of the subject query it adds an optional SessionIndex
	/// attribute and an optional RequestedAuthnContext child in the protocol namespace.
	/// </summary>
	public	class TElSAMLAuthnQueryElement
	: TElSAMLSubjectQueryAbstractType
	{
		/// <summary>
		/// Owned by this element, since Cleanup frees it. An object assigned through
		/// RequestedAuthnContext therefore passes to this element, and the setter does not free the
		/// one it replaces.
		/// </summary>
		protected TElSAMLRequestedAuthnContextElement FRequestedAuthnContext;
		/// <summary>
		/// An empty value means the attribute is absent: SaveToXML writes SessionIndex only when
		/// this differs from EmptyString.
		/// </summary>
		protected string FSessionIndex;

		/// <summary>
		/// Frees the requested context and calls ReleaseString on the session index. It runs before
		/// the base cleanup in both Destroy and Clear.
		/// </summary>
		private void  Cleanup()
		{
			System.Object tempObject;
			tempObject = FRequestedAuthnContext;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FRequestedAuthnContext = (TElSAMLRequestedAuthnContextElement)tempObject;
			SBUtils.__Global.ReleaseString(ref FSessionIndex);
		}
		
		public TElSAMLAuthnQueryElement()
		{
			FElementName = "AuthnQuery";
			// Starts at EmptyString, so a freshly built query saves without a SessionIndex
			// attribute.
			FSessionIndex = SBStrUtils.__Global.EmptyString;
		}
		
		public override void  Destroy()
		{
			Cleanup();
			base.Destroy();
		}
		
		public override void  Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// The base chain loads first and throws when there is no Subject child, so an
			// AuthnQuery without a subject never reaches the lookups below.
			base.LoadFromXML(Element);
			
			// Looked up by plain name. When the attribute is missing, FSessionIndex is not
			// assigned here.
			TElXMLDOMNode AttrNode = Element.Attributes.GetNamedItem("SessionIndex");
			if (AttrNode != null)
				FSessionIndex = ((TElXMLDOMAttr)(AttrNode)).Value;
			
			// Searched in the protocol namespace, while the Subject is found in the assertion
			// namespace.
			TElXMLDOMElement ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "RequestedAuthnContext", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (ChildElement != null)
			{
				FRequestedAuthnContext = new TElSAMLRequestedAuthnContextElement();
				// The child parses itself and throws if it holds neither class nor declaration
				// references, which aborts this whole load.
				FRequestedAuthnContext.LoadFromXML(ChildElement);
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement ChildElement;
			// The base call returns the element with Subject already appended and DoAfterSave
			// already run. SessionIndex and RequestedAuthnContext are therefore added afterwards,
			// and RequestedAuthnContext follows Subject.
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			
			if (FSessionIndex != SBStrUtils.__Global.EmptyString)
			{
				Result.SetAttribute("SessionIndex", FSessionIndex);
			}
			
			if (FRequestedAuthnContext != null)
			{
				ChildElement = FRequestedAuthnContext.SaveToXML(Document, Formatter);
				Result.AppendChild(ChildElement);
			}
			
			// Trace output only. The full InnerXML is dumped only when a dumper is set and its
			// level is not dlNone.
			if ((SBDumper.__Global.Dumper != null))
			{
				if ((SBDumper.__Global.Dumper.Level != TSBDumpLevel.dlNone))
				{
					if (Result != null)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAuthnQueryElement", "SaveToXML", "Result: " + Result.InnerXML);
					}
				}
			}
			
			return Result;
		}
		
		public TElSAMLRequestedAuthnContextElement RequestedAuthnContext
		{
			get
			{
				return FRequestedAuthnContext;
			}
			
			set
			{
				FRequestedAuthnContext = value;
			}
			
		}
		
		public string SessionIndex
		{
			get
			{
				return FSessionIndex;
			}
			
			set
			{
				FSessionIndex = value;
			}
			
		}
		
	}

	/// <summary>
	/// Common base for subject queries. It requires a Subject child in the assertion namespace on
	/// load, writes that child on save, and sets FVersion to 2.0 in its constructor.
	/// </summary>
	public	class TElSAMLSubjectQueryAbstractType
	: TElSAMLRequestAbstractType
	{
		protected TElSAMLSubjectElement FSubject;
		
		private void  Cleanup()
		{
			System.Object tempObject;
			tempObject = FSubject;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FSubject = (TElSAMLSubjectElement)tempObject;
		}
		
		public TElSAMLSubjectQueryAbstractType()
		{
			FVersion = "2.0";
		}
		
		public override void  Destroy()
		{
			Cleanup();
			base.Destroy();
		}
		
		public override void  Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			
			// Subject is mandatory: a missing one fails the load with error code 725009.
			TElXMLDOMElement ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (ChildElement != null)
			{
				FSubject = new TElSAMLSubjectElement();
				FSubject.LoadFromXML(ChildElement);
			}
			else
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement ChildElement;
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			
			// FSubject is dereferenced without a check, so a Subject must be assigned or loaded
			// before saving.
			ChildElement = FSubject.SaveToXML(Document, Formatter);
			Result.AppendChild(ChildElement);
			// DoAfterSave runs after Subject is appended but before any subclass adds its own
			// parts.
			DoAfterSave(Document, Result);
			
			if ((SBDumper.__Global.Dumper != null))
			{
				if ((SBDumper.__Global.Dumper.Level != TSBDumpLevel.dlNone))
				{
					if (Result != null)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLSubjectQueryAbstractType", "SaveToXML", "Result: " + Result.InnerXML);
					}
				}
			}
			
			return Result;
		}
		
		/// <summary>
		/// Assigning replaces the reference without freeing the previous subject. Cleanup frees
		/// whichever subject is held at Clear or Destroy.
		/// </summary>
		public TElSAMLSubjectElement Subject
		{
			get
			{
				return FSubject;
			}
			
			set
			{
				FSubject = value;
			}
			
		}
		
	}

	/// <summary>
	/// A RequestedAuthnContext holds references of one kind, either class refs or declaration refs,
	/// plus an optional comparison rule.
	/// </summary>
	public	class TElSAMLRequestedAuthnContextElement
	: TElSAMLElement
	{
		/// <summary>
		/// Comparison codes. 0 means no Comparison attribute was read, and none is written on save.
		/// </summary>
		private const short saacNone = 0;
		private const short saacExact = 1;
		private const short saacMinimum = 2;
		private const short saacMaximum = 3;
		private const short saacBetter = 4;
		/// <summary>
		/// Reference kinds. 0 has no constant and marks an element without references, which
		/// SaveToXML refuses to write.
		/// </summary>
		private const short sarrAuthnContextClassRef = 1;
		private const short sarrAuthnContextDeclRef = 2;

		/// <summary>
		/// Owned list, created in the constructor and freed only in Destroy; Clear only empties it.
		/// </summary>
		protected TElStringList FList;
		protected short FComparison;
		protected short FRefType;
		
		private void  Cleanup()
		{
			FList.Clear();
			FComparison = 0;
			FRefType = 0;
		}
		
		/// <summary>
		/// Maps a comparison code to its attribute text. Any other value, including saacNone,
		/// yields null, which is why SaveToXML calls this only for non-zero codes.
		/// </summary>
		protected string ComparisonToStr(short C)
		{
			if ((SBDumper.__Global.Dumper != null))
			{
				if ((SBDumper.__Global.Dumper.Level != TSBDumpLevel.dlNone))
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement", "ComparisonToStr", "C: " + SBStrUtils.__Global.IntToStr((int)C));
				}
			}
			
			string Result = null;
			switch (C)
			{
				
				case saacExact: 
					Result = "exact";
					break;
				
				case saacMinimum: 
					Result = "minimum";
					break;
				
				case saacMaximum: 
					Result = "maximum";
					break;
				
				case saacBetter: 
					Result = "better";
					break;
				}
			
			return Result;
		}
		
		/// <summary>
		/// Reverses ComparisonToStr by testing the four words in turn with StringEquals. Any other
		/// text throws, so an unknown Comparison value makes LoadFromXML fail.
		/// </summary>
		protected short StrToComparison(string S)
		{
			if ((SBDumper.__Global.Dumper != null))
			{
				if ((SBDumper.__Global.Dumper.Level != TSBDumpLevel.dlNone))
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement", "StrToComparison", "S: " + S);
				}
			}
			
			short Result;
			if (SBStrUtils.__Global.StringEquals(S, "exact"))
				Result = saacExact;
			else
				if (SBStrUtils.__Global.StringEquals(S, "minimum"))
					Result = saacMinimum;
				else
					if (SBStrUtils.__Global.StringEquals(S, "maximum"))
						Result = saacMaximum;
					else
						if (SBStrUtils.__Global.StringEquals(S, "better"))
							Result = saacBetter;
						else
							throw new SBXMLSAMLCore.EElSAMLError("Invalid attribute value");
			
			return Result;
		}
		
		public TElSAMLRequestedAuthnContextElement()
		{
			FList = new TElStringList();
			FComparison = 0;
			FRefType = 0;
		}
		
		public override void  Destroy()
		{
			Cleanup();
			System.Object tempObject;
			tempObject = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FList = (TElStringList)tempObject;
			base.Destroy();
		}
		
		public override void  Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Accepts only a non-null element whose local name is RequestedAuthnContext; its
			// namespace is not checked here.
			if (Element == null)
				throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
			
			if (Element.LocalName != "RequestedAuthnContext")
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
			
			// Clear runs before parsing, so references and codes from an earlier load do not mix
			// with the new ones.
			Clear();
			
			FXMLElement = Element;
			
			// The Comparison attribute is looked up without a namespace, matching how SaveToXML
			// writes it.
			TElXMLDOMNode AttrNode = Element.Attributes.GetNamedItem("Comparison");
			if (AttrNode != null)
				FComparison = StrToComparison(((TElXMLDOMAttr)(AttrNode)).Value);
			
			TElXMLNodeSet NodeSet = null;
			TElXMLNamespaceMap NSMap = new TElXMLNamespaceMap();
			try
			{
				NSMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
				
				// Class references are gathered first. Declaration references are read only when
				// no class reference was found, so an element holding both kinds keeps just the
				// class refs.
				NodeSet = Element.SelectNodes("saml:AuthnContextClassRef", NSMap);
				if (NodeSet != null)
				{
					
					for (int i = 0, loopTo = NodeSet.Count - 1; i <= loopTo; i++)
					{
						// Only each child's text content is stored; any attributes on the
						// reference elements are dropped.
						FList.Add(((TElXMLDOMElement)(NodeSet.get_NodeDefault(i))).TextContent);
					}
				}
				
				if (FList.Count > 0)
					FRefType = sarrAuthnContextClassRef;
			}
			finally
			{
				// The node set and namespace map are freed even when an exception escapes, and the
				// second lookup below builds a fresh namespace map.
				System.Object tempObject;
				tempObject = NodeSet;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				NodeSet = (TElXMLNodeSet)tempObject;
				tempObject = NSMap;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				NSMap = (TElXMLNamespaceMap)tempObject;
			}
			
			if (FRefType == 0)
			{
				NSMap = new TElXMLNamespaceMap();
				try
				{
					NSMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
					
					NodeSet = Element.SelectNodes("saml:AuthnContextDeclRef", NSMap);
					if (NodeSet != null)
					{
						
						for (int i = 0, loopTo1 = NodeSet.Count - 1; i <= loopTo1; i++)
						{
							FList.Add(((TElXMLDOMElement)(NodeSet.get_NodeDefault(i))).TextContent);
						}
					}
					
					if (FList.Count > 0)
						FRefType = sarrAuthnContextDeclRef;
				}
				finally
				{
					System.Object tempObject2;
					tempObject2 = NodeSet;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					NodeSet = (TElXMLNodeSet)tempObject2;
					tempObject2 = NSMap;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					NSMap = (TElXMLNamespaceMap)tempObject2;
				}
			}
			
			// An element with no reference of either kind is rejected. For example, a
			// RequestedAuthnContext carrying only a Comparison attribute throws here after the
			// comparison has already been parsed.
			if (FRefType == 0)
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null))
			{
				if ((SBDumper.__Global.Dumper.Level != TSBDumpLevel.dlNone))
				{
					if (Document != null)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement", "SaveToXML", "Document: " + Document.InnerXML);
					}
				}
			}
			
			string Name;
			TElXMLDOMElement ChildElement;
			
			TElXMLDOMElement Result = null;
			try
			{
				// The element is created in the protocol namespace while its children go into the
				// assertion namespace, matching the lookups in LoadFromXML.
				Result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "RequestedAuthnContext");
				if (FComparison != saacNone)
				{
					Result.SetAttribute("Comparison", ComparisonToStr(FComparison));
				}
				
				// RefType chooses one child name for every entry in the list, so the two kinds
				// cannot be mixed. A RefType of 0, as in a freshly constructed element, throws
				// here.
				if (FRefType == sarrAuthnContextClassRef)
					Name = "AuthnContextClassRef";
				else
					if (FRefType == sarrAuthnContextDeclRef)
						Name = "AuthnContextDeclRef";
					else
						throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
				
				
				// An empty list with a valid RefType still saves, producing a
				// RequestedAuthnContext with no children.
				for (int i = 0, loopTo = FList.Count - 1; i <= loopTo; i++)
				{
					ChildElement = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", Name);
					ChildElement.TextContent = FList[i];
					
					Result.AppendChild(ChildElement);
				}
				
				SBUtils.__Global.ReleaseString(ref Name);
			}
			catch (System.Exception)
			{
				// On any failure the partly built element is freed before the exception is
				// rethrown, so callers never receive a half-filled element.
				System.Object tempObject = Result;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Result = (TElXMLDOMElement)tempObject;
				
				throw;
			}
			
			if ((SBDumper.__Global.Dumper != null))
			{
				if ((SBDumper.__Global.Dumper.Level != TSBDumpLevel.dlNone))
				{
					if (Result != null)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement", "SaveToXML", "Result: " + Result.InnerXML);
					}
				}
			}
			
			return Result;
		}
		
		/// <summary>
		/// Setting RefType does not touch the list. It only changes which element name SaveToXML
		/// uses for the existing entries.
		/// </summary>
		public short RefType
		{
			get
			{
				return FRefType;
			}
			
			set
			{
				FRefType = value;
			}
			
		}
		
		/// <summary>
		/// Returns the owned list itself, so callers fill it directly and must not free it.
		/// </summary>
		public TElStringList List
		{
			get
			{
				return FList;
			}
		}
		
		/// <summary>
		/// Takes the raw code and stores values outside 0 to 4 unchanged.
		/// </summary>
		public short Comparison
		{
			get
			{
				return FComparison;
			}
			
			set
			{
				FComparison = value;
			}
			
		}
		
	}
} // namespace SBXMLSAMLProtocol
