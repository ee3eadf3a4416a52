/*
 * Converts parts of a SAML assertion between XML DOM elements and objects: a wrapper for encrypted
 * content, authentication statements, authorization decision statements, actions and subject
 * localities. Each class follows the same cycle. LoadFromXML checks the element's local name,
 * calls Clear (the private Cleanup, then the base Clear), stores the source in FXMLElement and
 * reads attributes and children. SaveToXML builds a new element in the SAML 2.0 assertion
 * namespace from the fields, not from FXMLElement. Parents own their child objects and release
 * them through FreeAndNil, and trace output goes to the global Dumper unless its level is
 * trace-off.
 */
using System;
using System.Collections;
using SBXMLSAMLCore;
using SBSAMLCommon;
using SBXMLDefs;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSec;
using SBUtils;
using SBConstants;

namespace SBXMLSAMLCore
{
	/// <summary>
	/// Holds one inner element in FXMLElement, either plain (FDecrypted true) or still protected.
	/// Only a TElSAMLEncryptionHandler in FHandler can move it between the two states. FElementName
	/// must be set before loading or saving, because it is both the name the input must have and
	/// the name of the wrapper written out.
	/// </summary>
	public  class TElSAMLEncryptedElement : SBXMLSAMLCore.TElSAMLElement
	{
		/// <summary>
		/// Starts true, so a freshly built object counts as holding plain content, and Encrypt or
		/// SaveToXML will protect it when a handler is present.
		/// </summary>
		protected bool FDecrypted;
		protected String FElementName;

		/// <summary>
		/// Only the flag is reset here; FElementName is released in Destroy instead, so the same
		/// object can Clear and load again under the same name.
		/// </summary>
		private void Cleanup()
		{
			FDecrypted = true;
		}		
 
		public TElSAMLEncryptedElement() : base()
		{
			FDecrypted = true;

		}
				
		
		public override void Destroy()
		{
			Cleanup();
			SBUtils.__Global.ReleaseString(ref FElementName);
			base.Destroy();
		}
		
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");

			// Only the local name is compared, exactly and case-sensitively; the element's
			// namespace is not checked.
			if (Element.LocalName != FElementName)
				throw new EElSAMLError(725009, "Invalid XML element.");

			// Clear runs after both checks, so input that is rejected by them leaves the previous
			// state untouched.
			Clear();

			// With no encryption handler the protected element is kept as it is and marked not
			// decrypted, so Decrypt can be called after a handler is assigned.
			if (FHandler != null && FHandler is TElSAMLEncryptionHandler)
			{
				TElSAMLEncryptionHandler handler = FHandler as TElSAMLEncryptionHandler;
				TElXMLDOMElement decrypted_element;

				// Unprotect signals failure by returning false; the handler's DecryptionResult
				// goes into the message and the object keeps its cleared state.
				if (!handler.Unprotect(Element.OwnerDocument, Element, out decrypted_element))
					throw new EElSAMLError(string.Format("Decryption error {0}", handler.DecryptionResult));

				FXMLElement = decrypted_element;
				FDecrypted = true;
			}
			else
			{
				FXMLElement = Element;
				FDecrypted = false;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			 TElXMLDOMElement result = null;
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			
			// SaveToXML needs content from a prior LoadFromXML, Decrypt or Encrypt; there is
			// nothing else to wrap.
			if (FXMLElement == null)
				throw new EElSAMLError(725009, "Invalid XML element.");
			
			// A new wrapper named FElementName is created on each call; the inner content becomes
			// its only child.
			result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", FElementName);

			// Plain content with a handler is protected only for the output, and FXMLElement stays
			// plain. In every other case FXMLElement is appended as stored: either content that is
			// still protected, or plain content when there is no handler.
			if (FDecrypted && FHandler != null && FHandler is TElSAMLEncryptionHandler)
			{
				TElSAMLEncryptionHandler handler = FHandler as TElSAMLEncryptionHandler;
				result.AppendChild(handler.Protect(Document, FXMLElement));
			}
			else
				result.AppendChild(FXMLElement);

			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// Changes the stored state in place, using the inner element's own owner document. It does
		/// nothing when the content is already protected or no encryption handler is set.
		/// </summary>
		public  void Encrypt()
		{
			if (FDecrypted && FHandler != null && FHandler is TElSAMLEncryptionHandler)
			{
				TElSAMLEncryptionHandler handler = FHandler as TElSAMLEncryptionHandler;
				TElXMLDOMElement encr_element = handler.Protect(FXMLElement.OwnerDocument, FXMLElement);
				// A null result from Protect counts as failure; FDecrypted and FXMLElement stay
				// unchanged when this throws.
				if (encr_element == null)
					throw new EElSAMLError("Encryption error");
				FXMLElement = encr_element;

				FDecrypted = false;
			}
		}
		
		/// <summary>
		/// The reverse of Encrypt, and a no-op when the content is already plain or there is no
		/// handler. FXMLElement must be non-null when both conditions hold.
		/// </summary>
		public  void Decrypt()
		{
			if (!FDecrypted && FHandler != null && FHandler is TElSAMLEncryptionHandler)
			{
				TElSAMLEncryptionHandler handler = FHandler as TElSAMLEncryptionHandler;
				TElXMLDOMElement decrypted_element;
				if (!handler.Unprotect(FXMLElement.OwnerDocument, FXMLElement, out decrypted_element))
					throw new EElSAMLError(string.Format("Decryption error {0}", handler.DecryptionResult));
				FXMLElement = decrypted_element;
				FDecrypted = true;
			}
		}

		public  String ElementName
		{
			get { return FElementName; }
			set { FElementName = value; }
		}
		
		/// <summary>
		/// Setting this does not convert FXMLElement; it only changes which branch SaveToXML,
		/// Encrypt and Decrypt take.
		/// </summary>
		public  bool Decrypted
		{
			get { return FDecrypted; }
			set { FDecrypted = value; }
		}
		
	}

	/// <summary>
	/// Common base for the statement classes below; it adds nothing to TElSAMLElement.
	/// </summary>
	public  class TElSAMLStatementAbstractType : TElSAMLElement
	{
		public TElSAMLStatementAbstractType()
			: base()
		{
		}
	}

	/// <summary>
	/// Reads both the AuthnStatement and the AuthenticationStatement element names, but SaveToXML
	/// always writes AuthnStatement.
	/// </summary>
	public  class TElSAMLAuthnStatementElement : TElSAMLStatementAbstractType
	{
		/// <summary>
		/// Required on load. SessionNotOnOrAfter is written only when it differs from
		/// EmptyDateTime.
		/// </summary>
		protected DateTime FAuthnInstant;
		protected String FSessionIndex;
		protected DateTime FSessionNotOnOrAfter;
		/// <summary>
		/// Optional and null when absent, and created only by LoadFromXML. FAuthnContext and
		/// FSubject are created in the constructor and are never null after construction.
		/// </summary>
		protected TElSAMLSubjectLocalityElement FSubjectLocality;
		protected TElSAMLAuthnContextElement FAuthnContext;
		protected TElSAMLSubjectElement FSubject;

		/// <summary>
		/// AuthnContext and Subject are cleared in place and kept, while SubjectLocality is freed
		/// and becomes null. FSessionNotOnOrAfter and FAuthnInstant are not reset here.
		/// </summary>
		private void Cleanup()
		{
			FAuthnContext.Clear();
			FSubject.Clear();
			// FreeAndNil takes a ref object, so the field goes through an object local and the
			// cast writes the resulting null back.
			object locality = FSubjectLocality;
			SBUtils.__Global.FreeAndNil(ref locality);
			FSubjectLocality = locality as TElSAMLSubjectLocalityElement;
			SBUtils.__Global.ReleaseString(ref FSessionIndex);

		}		
 
		public TElSAMLAuthnStatementElement() : base()
		{
			FAuthnContext = new TElSAMLAuthnContextElement();
			FSubject = new TElSAMLSubjectElement();

		}
				
		
		public override void Destroy()
		{
			// Cleanup runs first so that the children are cleared before the two permanent ones
			// are freed.
			Cleanup();
			object __AuthnContext = FAuthnContext;
			SBUtils.__Global.FreeAndNil(ref __AuthnContext);
			FAuthnContext = __AuthnContext as TElSAMLAuthnContextElement;
			object __Subject = FSubject;
			SBUtils.__Global.FreeAndNil(ref __Subject);
			FSubject = __Subject as TElSAMLSubjectElement;
			base.Destroy();
		}
		
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnStatementElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			
			// Both names pass here; the name is checked again below to decide whether AuthnContext
			// is mandatory.
			if (!(Element.LocalName == "AuthnStatement" ||
				Element.LocalName == "AuthenticationStatement"))
				throw new EElSAMLError(725009, "Invalid XML element.");

			Clear();
			FXMLElement = Element;

			// AuthnInstant is tried first and AuthenticationInstant is the fallback. If both are
			// missing the method throws after Clear has already run and FXMLElement has been set.
			TElXMLDOMNode attr = Element.Attributes.GetNamedItem("AuthnInstant");
			if (attr == null)
				attr = Element.Attributes.GetNamedItem("AuthenticationInstant");
			
			if (attr != null)
				FAuthnInstant = SBXMLUtils.__Global.XMLStringToDateTime((attr as TElXMLDOMAttr).Value);
			else
				throw new EElSAMLError("Missing required attribute");

			// Optional. When absent, SessionIndex stays released by Cleanup, but
			// SessionNotOnOrAfter keeps whatever value it held before the load.
			attr = Element.Attributes.GetNamedItem("SessionIndex");
			if (attr != null) 
				FSessionIndex = (attr as TElXMLDOMAttr).Value;

			attr = Element.Attributes.GetNamedItem("SessionNotOnOrAfter");
			if (attr != null) 
				FSessionNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime((attr as TElXMLDOMAttr).Value);

			// Children are found by local name plus namespace. SubjectLocality is looked up only
			// in the SAML 2.0 assertion namespace.
			TElXMLDOMElement child_element = __Global.SamlFindChildElement(Element, "SubjectLocality", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (child_element != null) 
			{
				FSubjectLocality = new TElSAMLSubjectLocalityElement();
				FSubjectLocality.LoadFromXML(child_element);
			}

			// Subject is looked up in the SAML 1.0 assertion namespace and loaded into the
			// existing FSubject object.
			child_element = __Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:1.0:assertion");
			if (child_element != null) 
				FSubject.LoadFromXML(child_element);

			// For AuthnStatement a missing AuthnContext throws. For AuthenticationStatement it may
			// be absent, and FAuthnContext then stays the cleared instance. When present, a new
			// instance replaces the one created in the constructor.
			child_element = __Global.SamlFindChildElement(Element, "AuthnContext", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (child_element != null) 
			{
				FAuthnContext = new TElSAMLAuthnContextElement();
				FAuthnContext.LoadFromXML(child_element);
			}
			else if (Element.LocalName != "AuthenticationStatement")
				throw new EElSAMLError(725009, "Invalid XML element.");

		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnStatementElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			
			TElXMLDOMElement result;
			TElXMLDOMElement child_element;
			TElSAMLAuthnContextElement au_element;

			result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnStatement");
			// Always written, even when never set, in which case it holds the default DateTime.
			result.SetAttribute("AuthnInstant", __Global.DateTimeToString(FAuthnInstant));
			
			// Written only when the value differs from EmptyString.
			if (FSessionIndex != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("SessionIndex", FSessionIndex);
			
			if (FSessionNotOnOrAfter != SBUtils.__Global.EmptyDateTime())
				result.SetAttribute("SessionNotOnOrAfter", __Global.DateTimeToString(FSessionNotOnOrAfter));
			
			if (FSubjectLocality != null)
			{
				child_element = FSubjectLocality.SaveToXML(Document, Formatter);
				result.AppendChild(child_element);
			}
			
			// AuthnContext is always serialized and placed after any SubjectLocality. FSubject is
			// not written by this method.
			au_element = FAuthnContext;
			child_element = au_element.SaveToXML(Document, Formatter);
			result.AppendChild(child_element);

			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnStatementElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}

		public  DateTime AuthnInstant
		{
			get { return FAuthnInstant; }
			set { FAuthnInstant = value; }
		}
		
		public  String SessionIndex
		{
			get { return FSessionIndex; }
			set { FSessionIndex = value; }
		}
		
		public  DateTime SessionNotOnOrAfter
		{
			get { return FSessionNotOnOrAfter; }
			set { FSessionNotOnOrAfter = value; }
		}
		
		public  TElSAMLSubjectLocalityElement SubjectLocality
		{
			get { return FSubjectLocality; }
			set { FSubjectLocality = value; }
		}
		
		public  TElSAMLAuthnContextElement AuthnContext
		{
			get { return FAuthnContext; }
			set { FAuthnContext = value; }
		}
		
		public  TElSAMLSubjectElement Subject
		{
			get { return FSubject; }
			set { FSubject = value; }
		}
	}

	/// <summary>
	/// Handles an AuthzDecisionStatement: a required Resource and Decision, an optional Evidence,
	/// and an ordered list of Action children.
	/// </summary>
	public  class TElSAMLAuthzDecisionStatementElement : TElSAMLStatementAbstractType
	{
		protected String FResource;
		protected TSBSAMLDecision FDecision;
		/// <summary>
		/// Owns TElSAMLActionElement items; Cleanup frees each one before the list is emptied.
		/// </summary>
		protected SBLists.ArrayList FActions;
		protected TElSAMLEvidenceElement FEvidence;

		private void Cleanup()
		{
			object action;
			// Each item is freed through a local variable, so the list slots still point at the
			// freed items until FActions.Clear below.
			for (int Index = FActions.Count - 1; Index >= 0; Index--)
			{
				action = FActions[Index] as TElSAMLActionElement;
				SBUtils.__Global.FreeAndNil(ref action);
			}

			FActions.Clear();
			object evidence = FEvidence;
			SBUtils.__Global.FreeAndNil(ref evidence);
			FEvidence = evidence as TElSAMLEvidenceElement;
			SBUtils.__Global.ReleaseString(ref FResource);

		}		
 
		/// <summary>
		/// Matching is exact and case-sensitive: "Permit" maps to sadnPermit, while "permit" or any
		/// other text throws.
		/// </summary>
		protected TSBSAMLDecision StrToDecision(String S)
		{
			TSBSAMLDecision result;

			if (S == "Permit")
				result = TSBSAMLDecision.sadnPermit;
			else if (S == "Deny")
				result = TSBSAMLDecision.sadnDeny;
			else if (S == "Indeterminate")
				result = TSBSAMLDecision.sadnIndeterminate;
			else
				throw new EElSAMLError(725009, "Invalid XML element.");

			return result;
		}

		
		/// <summary>
		/// A value outside the three known decisions returns null, and SaveToXML then sets Decision
		/// to null.
		/// </summary>
		protected String DecisionToStr(TSBSAMLDecision D)
		{
			String result = default(String);

			if (D == TSBSAMLDecision.sadnPermit)
				result = "Permit";
			else if (D == TSBSAMLDecision.sadnDeny)
				result = "Deny";
			else if (D == TSBSAMLDecision.sadnIndeterminate)
				result = "Indeterminate";

			return result;
		}

		
		/// <summary>
		/// An out-of-range index returns null instead of throwing; with two actions, index 2 or -1
		/// gives null.
		/// </summary>
		protected TElSAMLActionElement GetAction(Int32 Index)
		{	
			TElSAMLActionElement result;

			if ((Index >= 0) && (Index < FActions.Count))
				result = FActions[Index] as TElSAMLActionElement;
			else 
				result = null;

			return result;
		}

		
		protected Int32 GetActionCount()
		{
			var result = FActions.Count;
			return result; 
		}

		public TElSAMLAuthzDecisionStatementElement() : base()
		{
			FActions = new SBLists.ArrayList();
		}
				
		
		public override void Destroy()
		{
			Cleanup();
			object __Actions = FActions;
			SBUtils.__Global.FreeAndNil(ref __Actions);
			FActions = __Actions as SBLists.ArrayList;
			base.Destroy();
		}
		
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement child_element;
			TElXMLDOMNode attr;

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			
			if (Element.LocalName != "AuthzDecisionStatement")
				throw new EElSAMLError(725009, "Invalid XML element.");

			// Clear frees the existing actions and evidence before new ones are read, so loading
			// twice does not append to the old list.
			Clear();
			FXMLElement = Element;

			// Resource and Decision are required; either one missing throws after the object has
			// already been cleared.
			attr = Element.Attributes.GetNamedItem("Resource");
			if (attr != null)
				FResource = (attr as TElXMLDOMAttr).Value;
			else
				throw new EElSAMLError("Missing required attribute");

			attr = Element.Attributes.GetNamedItem("Decision");
			if (attr != null)
				FDecision = StrToDecision((attr as TElXMLDOMAttr).Value);
			else
				throw new EElSAMLError("Missing required attribute");

			child_element = __Global.SamlFindChildElement(Element, "Evidence", 
				"urn:oasis:names:tc:SAML:2.0:assertion");
			if (child_element != null) 
			{
				FEvidence = new TElSAMLEvidenceElement();
				FEvidence.LoadFromXML(child_element);
			}

			// Action children are selected with the prefix "saml" bound to the SAML 2.0 assertion
			// namespace. They are added to FActions in document order.
			TElXMLNamespaceMap nsmap = new TElXMLNamespaceMap();
			TElXMLNodeSet nodes = null;
			try
			{
				nsmap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
				nodes = Element.SelectNodes("saml:Action", nsmap);
				if (nodes != null) 
				{
					TElSAMLActionElement actionElem;					
					for (int i = 0; i <= nodes.Count - 1; i++)
					{						
						actionElem = new TElSAMLActionElement();
						// Each selected node is cast to an element; an action that fails to load
						// throws out of the loop, and actions already added stay in FActions.
						actionElem.LoadFromXML(nodes.get_NodeDefault(i) as TElXMLDOMElement);					
						FActions.Add(actionElem);
					}
				}
			}
			finally
			{
				// The node set and namespace map are freed in finally, so they are released on the
				// throwing paths above too.
				object nodesObj = nodes;
				SBUtils.__Global.FreeAndNil(ref nodesObj);
				nodes = nodesObj as TElXMLNodeSet;
				object nsmapObj = nsmap;
				SBUtils.__Global.FreeAndNil(ref nsmapObj);
				nsmap = nsmapObj as TElXMLNamespaceMap;
			}
			
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthzDecisionStatementElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			
			TElXMLDOMElement result;
			TElXMLDOMElement child_element;

			// Written in a fixed order: attributes, then Evidence if set, then every action in
			// list order.
			result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthzDecisionStatement");
			result.SetAttribute("Resource", FResource);
			result.SetAttribute("Decision", DecisionToStr(FDecision));

			if (FEvidence != null)
			{
				child_element = FEvidence.SaveToXML(Document, Formatter);
				result.AppendChild(child_element);
			}

			for (int i = 0; i <= FActions.Count - 1; i++)
			{
				child_element = (FActions[i] as TElSAMLActionElement).SaveToXML(Document, Formatter); 
				result.AppendChild(child_element);
			}

			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthzDecisionStatementElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}

		/// <summary>
		/// Adds an empty action and returns its list index; the first call on an empty statement
		/// returns 0. The caller fills it in through the Actions indexer.
		/// </summary>
		public  Int32 AddAction()
		{
			int result = FActions.Add(new TElSAMLActionElement());
			return result;
		}
		
		/// <summary>
		/// An out-of-range index is ignored without error. The removed action is taken out of the
		/// list but not freed here.
		/// </summary>
		public  void RemoveAction(Int32 Index)
		{
			if ((Index >= 0) && (Index < FActions.Count))
				FActions.RemoveAt(Index);
		}
		
		public  String Resource
		{
			get { return FResource; }
			set { FResource = value; }
		}
		
		public  TSBSAMLDecision Decision
		{
			get { return FDecision; }
			set { FDecision = value; }
		}
		
		public  TElSAMLEvidenceElement Evidence
		{
			get { return FEvidence; }
			set { FEvidence = value; }
		}
		
		/// <summary>
		/// Read-only. IndexerName exposes it under the name Actions to other .NET languages, and
		/// GetAction's null for a bad index applies here.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Actions")]
		public  TElSAMLActionElement this[Int32 Index]
		{
			get
			{	
				return GetAction(Index);
			}
		}
		
		public  Int32 ActionCount
		{
			get
			{	
				return GetActionCount();
			}
		}
	}

	/// <summary>
	/// Handles one Action element: a required Namespace attribute and the element's text as the
	/// action value.
	/// </summary>
	public  class TElSAMLActionElement : TElSAMLElement
	{
		protected String FNamespace;
		protected String FValue;

		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FNamespace);
			SBUtils.__Global.ReleaseString(ref FValue);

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

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLActionElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			
			TElXMLDOMNode attr;

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			
			if (Element.LocalName != "Action")
				throw new EElSAMLError(725009, "Invalid XML element.");

			Clear();
			FXMLElement = Element;

			// Namespace is required, and missing it throws after Clear. The value is the whole
			// TextContent of the element, whatever its content.
			attr = Element.Attributes.GetNamedItem("Namespace");
			if (attr != null)
				FNamespace = (attr as TElXMLDOMAttr).Value;
			else
				throw new EElSAMLError("Missing required attribute");

			FValue = Element.TextContent;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLActionElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			
			TElXMLDOMElement result;

			result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Action");
			// Namespace and the text value are always written, whether or not they were set.
			result.SetAttribute("Namespace", FNamespace);
			result.TextContent = FValue;

			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLActionElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}

		public  String _Namespace
		{
			get { return FNamespace; }
			set { FNamespace = value; }
		}
		
		public  String Value
		{
			get { return FValue; }
			set { FValue = value; }
		}
		
	}

	/// <summary>
	/// Handles a SubjectLocality element with two optional attributes, Address and DNSName.
	/// </summary>
	public  class TElSAMLSubjectLocalityElement : TElSAMLElement
	{
		protected String FAddress;
		protected String FDNSName;

		private void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FAddress);
			SBUtils.__Global.ReleaseString(ref FDNSName);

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

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Element != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectLocalityElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			
			TElXMLDOMNode attr;

			TElXMLDOMNode attribValue;
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");

			if (Element.LocalName != "SubjectLocality")
				throw new EElSAMLError(725009, "Invalid XML element.");

			Clear();
			FXMLElement = Element;

			attr = Element.Attributes.GetNamedItem("Address");
			// attribValue is the same node as attr; an absent attribute leaves the field as
			// Cleanup released it.
			attribValue = attr;
			if (attribValue != null) 
				FAddress = (attr as TElXMLDOMAttr).Value;

			attr = Element.Attributes.GetNamedItem("DNSName");
			attribValue = attr;
			if (attribValue != null) 
				FDNSName = (attr as TElXMLDOMAttr).Value;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && Document != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectLocalityElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			
			TElXMLDOMElement result;

			result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "SubjectLocality");
			// Each attribute is written only when its field differs from EmptyString; a locality
			// with neither set gives an element with no attributes.
			if (FAddress != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("Address", FAddress);

			if (FDNSName != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("DNSName", FDNSName);

			if (SBDumper.__Global.Dumper != null && !SBDumper.__Global.Dumper.Level.Equals(SBDumper.TSBDumperDetailLevel.ddlTraceOff) && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectLocalityElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}

		public  String Address
		{
			get { return FAddress; }
			set { FAddress = value; }
		}
		
		public  String DNSName
		{
			get { return FDNSName; }
			set { FDNSName = value; }
		}
		
	}

}
