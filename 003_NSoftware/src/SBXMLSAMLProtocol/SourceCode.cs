/*
 * Maps several SAML 2.0 protocol messages (IdP lists, attribute, authorization and subject
 * queries, assertion ID, logout and artifact-resolve requests, and two status responses) to and
 * from an XML DOM. Each class keeps its child objects in its own fields or lists. LoadFromXML
 * reads attributes and child elements into those fields, and SaveToXML builds a fresh element in
 * the given document from them. Subclasses call the base Load or Save first and then add their own
 * parts, so the base content comes first in each element. A private Cleanup is shared by Clear and
 * Destroy, and Destroy also releases the list container itself before calling base. Trace output
 * goes to the global Dumper only when one is set and its level is above ddlNone.
 */
using System.Runtime.CompilerServices;

using SBXMLSAMLCore;
using System;




namespace SBXMLSAMLProtocol {
/// <summary>
/// Unlike the query and request classes below, this element checks its own element name on load and
/// builds its IDPList element directly instead of going through base.SaveToXML.
/// </summary>
public class TElSAMLIDPListElement : TElSAMLElement {
	/// <summary>
	/// Holds TElSAMLIDPEntryElement objects in document order; the indexer and the count read this
	/// list directly.
	/// </summary>
	protected SBLists.ArrayList FIDPs;
	/// <summary>
	/// Text of the optional GetComplete child; a value equal to EmptyString means the child is left
	/// out on save.
	/// </summary>
	protected string FGetComplete;
	
	/// <summary>
	/// Shared by Clear and Destroy; it resets the entry list and the GetComplete text but keeps the
	/// list object itself so the element can be reloaded.
	/// </summary>
	private void  Cleanup() {
	    SBXMLSAMLCore.__Global.FreeList( FIDPs);
	    SBUtils.__Global.ReleaseString( ref FGetComplete);
	}
	
	/// <summary>
	/// Returns null for any index outside 0..Count-1 instead of throwing; with 3 entries, indexes
	/// -1 and 3 both return null.
	/// </summary>
	protected TElSAMLIDPEntryElement GetIDPEntry(int Index) {
		TElSAMLIDPEntryElement result = null;
		if (Index >= 0 && Index < FIDPs.Count) {
			result = (FIDPs[Index]) as TElSAMLIDPEntryElement;
		} else {
			result = null;
		}
		return result;
	}
	
	protected int GetIDPEntryCount() {
		int result = 0;
		result = FIDPs.Count;
		return result;
	}
	
	
	/// <summary>
	/// The list is created here and not lazily, so every other member can use FIDPs without a null
	/// check until Destroy sets it to null.
	/// </summary>
	public TElSAMLIDPListElement() {
		FIDPs = new SBLists.ArrayList();
		FGetComplete = SBStrUtils.__Global.EmptyString;
	}
	
	/// <summary>
	/// Cleanup runs first so the entries are handed to FreeList while FIDPs still refers to the
	/// list; only then is the container passed to FreeAndNil and the field set to null.
	/// </summary>
	public override void  Destroy() {
		Cleanup();
		object list = FIDPs;
		SBUtils.__Global.FreeAndNil(ref list);
		FIDPs = null;
		base.Destroy();
	}
	
	/// <summary>
	/// Empties the entries and GetComplete, then lets the base class reset its own state.
	/// </summary>
	public override void  Clear() {
		Cleanup();
		base.Clear();
	}
	/// <summary>
	/// Replaces the current contents with those of an IDPList element; entries are read in document
	/// order through an XPath-style query bound to the protocol namespace.
	/// </summary>
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
		TElSAMLIDPEntryElement tmp = null;
		SBXMLCore.TElXMLDOMElement el = null;
		SBXMLCore.TElXMLNamespaceMap ns = null;
		SBXMLCore.TElXMLNodeSet tmp_list = null;
		int i = 0;
		
		// Tracing comes before the null check, so it also tests Element for null to avoid
		// dereferencing a missing element.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && Element != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPListElement", "LoadFromXML", "Element: " + Element.InnerXML);
		}
		
		if (Element == null) {
			throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
		}
		
		// Only the local name is compared, so an IDPList element in any namespace passes this
		// check.
		if (Element.LocalName != "IDPList") {
			throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
		
		// Existing entries are dropped before reading, so loading twice does not append
		// duplicates.
		Clear();
		
		FXMLElement = Element;
		
		// GetComplete is optional; when it is absent FGetComplete keeps the value Clear left
		// behind.
		el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "GetComplete", "urn:oasis:names:tc:SAML:2.0:protocol");
		if (el != null) {
			FGetComplete = el.TextContent;
		}
		// The finally block releases the node set and namespace map even when a child fails to
		// load. Entries added before the failure stay in FIDPs, while the failing one is never
		// added.
		try {
			
			ns = new SBXMLCore.TElXMLNamespaceMap();
			
			ns.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
			
			// The samlp prefix here only has to match the map just built; it does not depend on
			// the prefix used in the source document.
			tmp_list = Element.SelectNodes("samlp:IDPEntry", ns);
			if (tmp_list != null) {
				for (i = 0; i <= (tmp_list.Count - 1); i++) {
					tmp = new TElSAMLIDPEntryElement();
					
					// Each child parses itself; an error thrown there aborts the loop and
					// propagates after the finally block.
					tmp.LoadFromXML(tmp_list.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
					
					FIDPs.Add(tmp);
				}
			}
		} finally {
			// Locals are copied to an object variable because FreeAndNil takes an object by ref;
			// the typed locals are then nulled by hand.
			object obj = tmp_list;
			SBUtils.__Global.FreeAndNil(ref obj);
			tmp_list = null;
			obj = ns;
			SBUtils.__Global.FreeAndNil(ref obj);
			ns = null;
		}
		
	}
	
	/// <summary>
	/// Builds a new protocol-namespace IDPList element in Document; GetComplete comes first, then
	/// each entry's own serialization, matching the order LoadFromXML reads.
	/// </summary>
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement tmp_el = null;
		SBXMLCore.TElXMLDOMElement result = null;
		int i = 0;
		
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && Document != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPListElement", "SaveToXML", "Document: " + Document.InnerXML);
		}
		result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "IDPList");
		
		// The GetComplete child is written only when the text differs from EmptyString, so a
		// default instance produces an IDPList with entries only.
		if (FGetComplete != SBStrUtils.__Global.EmptyString) {
			tmp_el = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "GetComplete");
			tmp_el.TextContent = FGetComplete;
			result.AppendChild(tmp_el);
		}
		// With no entries the loop body never runs (Count - 1 is -1), giving an element with at
		// most a GetComplete child.
		for (i = 0; i <= (FIDPs.Count - 1); i++) {
			tmp_el = (FIDPs[i] as TElSAMLIDPEntryElement).SaveToXML(Document, Formatter);
			
			result.AppendChild(tmp_el);
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && result != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLIDPListElement", "SaveToXML", "Result: " + result.InnerXML);
		}
		return result;
	}
	
	/// <summary>
	/// Appends a new, empty entry and returns FIDPs.Add's result; the caller then fills the entry
	/// in through the IDPEntries indexer.
	/// </summary>
	public int AddIDPEntry() {
		int result = 0;
		result = FIDPs.Add(new TElSAMLIDPEntryElement());
		return result;
	}
	
	/// <summary>
	/// An out-of-range index is ignored silently; later entries shift down by one, so indexes held
	/// by callers change.
	/// </summary>
	public void RemoveIDPEntry(int Index) {
		if (Index >= 0 && Index < FIDPs.Count) {
			FIDPs.RemoveAt(Index);
		}
	}
	
	public string GetComplete {
	    get { return FGetComplete;}
	    set { FGetComplete = value;}
	}
	
	/// <summary>
	/// IndexerName exposes the indexer to other .NET languages as IDPEntries; it is read-only, and
	/// entries are added or removed only through AddIDPEntry and RemoveIDPEntry.
	/// </summary>
	[IndexerName("IDPEntries")]
	public TElSAMLIDPEntryElement this[int Index] {
		get { return GetIDPEntry(Index); }
	}
	
	public int IDPEntryCount {
		get { return GetIDPEntryCount(); }
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// The subject part comes from the base type; this class adds a list of SAML assertion Attribute
/// children, read after and written after the base content.
/// </summary>
public class TElSAMLAttributeQueryElement : TElSAMLSubjectQueryAbstractType {
	/// <summary>
	/// Holds TElSAMLAttributeElement objects in document order.
	/// </summary>
	protected SBLists.ArrayList FAttributes;
	
	private void  Cleanup() {
	    SBXMLSAMLCore.__Global.FreeList( FAttributes);
	}
	
	protected SBXMLSAMLCore.TElSAMLAttributeElement GetAttribute(int Index) {
		SBXMLSAMLCore.TElSAMLAttributeElement result = null;
		if (Index >= 0 && Index < FAttributes.Count) {
			result = (FAttributes[Index]) as SBXMLSAMLCore.TElSAMLAttributeElement;
		} else {
			result = null;
		}
		return result;
	}
	
	protected int GetAttributeCount() {
		int result = 0;
		result = FAttributes.Count;
		return result;
	}
	
	
	/// <summary>
	/// FElementName is set so the base class can create and check the AttributeQuery element name.
	/// </summary>
	public TElSAMLAttributeQueryElement() {
		FAttributes = new SBLists.ArrayList();
		FElementName = "AttributeQuery";
	}
	
	public override void  Destroy() {
		Cleanup();
		object list = FAttributes;
		SBUtils.__Global.FreeAndNil(ref list);
		FAttributes = null;
		base.Destroy();
	}
	
	public override void  Clear() {
		Cleanup();
		base.Clear();
	}
	/// <summary>
	/// The base call runs first so subject and request data are loaded before the Attribute
	/// children are appended to FAttributes.
	/// </summary>
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
		SBXMLSAMLCore.TElSAMLAttributeElement tmp = null;
		SBXMLCore.TElXMLNamespaceMap ns = null;
		SBXMLCore.TElXMLNodeSet tmp_list = null;
		int i = 0;
		// If the base call throws, no namespace map or node set has been created yet, so nothing
		// is left to release.
		base.LoadFromXML(Element);
		try {
			
			ns = new SBXMLCore.TElXMLNamespaceMap();
			
			ns.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
			
			// Attribute elements are matched in the assertion namespace, not the protocol
			// namespace used for the query element itself.
			tmp_list = Element.SelectNodes("saml:Attribute", ns);
			if (tmp_list != null) {
				for (i = 0; i <= (tmp_list.Count - 1); i++) {
					tmp = new SBXMLSAMLCore.TElSAMLAttributeElement();
					
					tmp.LoadFromXML(tmp_list.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
					
					FAttributes.Add(tmp);
				}
			}
		} finally {
			object obj = tmp_list;
			SBUtils.__Global.FreeAndNil(ref obj);
			tmp_list = null;
			obj = ns;
			SBUtils.__Global.FreeAndNil(ref obj);
			ns = null;
		}
	}
	
	/// <summary>
	/// Appends each stored attribute's serialization to the element the base class built, in list
	/// order.
	/// </summary>
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement tmp_el = null;
		SBXMLCore.TElXMLDOMElement result = null;
		int i = 0;
		// The base result is used as the parent, so the attributes follow whatever children the
		// base class writes.
		result = base.SaveToXML(Document, Formatter);
		
		for (i = 0; i <= (FAttributes.Count - 1); i++) {
			tmp_el = (FAttributes[i] as SBXMLSAMLCore.TElSAMLAttributeElement).SaveToXML(Document, Formatter);
			
			result.AppendChild(tmp_el);
		}
		
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && result != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAttributeQueryElement", "SaveToXML", "Result: " + result.InnerXML);
		}
		return result;
	}
	
	/// <summary>
	/// Adds an empty attribute and returns FAttributes.Add's result for use with the Attributes
	/// indexer.
	/// </summary>
	public int AddAttribute() {
		int result = 0;
		result = FAttributes.Add(new SBXMLSAMLCore.TElSAMLAttributeElement());
		return result;
	}
	
	public void RemoveAttribute(int Index) {
		if (Index >= 0 && Index < FAttributes.Count) {
			FAttributes.RemoveAt(Index);
		}
	}
	
	[IndexerName("Attributes")]
	public SBXMLSAMLCore.TElSAMLAttributeElement this[int Index] {
		get { return GetAttribute(Index); }
	}
	
	public int AttributeCount {
		get { return GetAttributeCount(); }
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// Adds a required Resource attribute, one or more Action children and an optional Evidence child
/// to the base subject query. Actions are written before Evidence, the order the SAML schema gives
/// them.
/// </summary>
public class TElSAMLAuthzDecisionQueryElement : TElSAMLSubjectQueryAbstractType {
	protected string FResource;
	protected SBLists.ArrayList FActions;
	protected SBXMLSAMLCore.TElSAMLEvidenceElement FEvidence;
	
	/// <summary>
	/// Evidence is owned by this object: it is passed to FreeAndNil here and the field is nulled,
	/// so an Evidence assigned through the property is released by Clear or Destroy.
	/// </summary>
	private void  Cleanup() {
	    SBUtils.__Global.ReleaseString( ref FResource);
	    SBXMLSAMLCore.__Global.FreeList( FActions);
	    object evidence = FEvidence;
	    SBUtils.__Global.FreeAndNil(ref evidence);
	    FEvidence = null;
	}
	
	protected SBXMLSAMLCore.TElSAMLActionElement GetAction(int Index) {
		SBXMLSAMLCore.TElSAMLActionElement result = null;
		if (Index >= 0 && Index < FActions.Count) {
			result = (FActions[Index]) as SBXMLSAMLCore.TElSAMLActionElement;
		} else {
			result = null;
		}
		return result;
	}
	
	protected int GetActionCount() {
		int result = 0;
		result = FActions.Count;
		return result;
	}
	
	
	public TElSAMLAuthzDecisionQueryElement() {
		FActions = new SBLists.ArrayList();
		FElementName = "AuthzDecisionQuery";
	}
	
	public override void  Destroy() {
		Cleanup();
		object list = FActions;
		SBUtils.__Global.FreeAndNil(ref list);
		FActions = null;
		base.Destroy();
	}
	
	public override void  Clear() {
		Cleanup();
		base.Clear();
	}
	/// <summary>
	/// Loads the base content, then Resource, then the Action list, then Evidence.
	/// </summary>
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
		SBXMLSAMLCore.TElSAMLActionElement tmp = null;
		SBXMLCore.TElXMLNamespaceMap ns = null;
		SBXMLCore.TElXMLNodeSet tmp_list = null;
		SBXMLCore.TElXMLDOMElement ChildElement = null;
		SBXMLCore.TElXMLDOMNode attr = null;
		int i = 0;
		base.LoadFromXML(Element);
		// A missing Resource attribute raises an error with no numeric code, unlike the 7250xx
		// codes used elsewhere in this namespace.
		attr = Element.Attributes.GetNamedItem("Resource");
		if (attr != null) {
			FResource = (attr as SBXMLCore.TElXMLDOMAttr).Value;
		} else {
			throw new SBXMLSAMLCore.EElSAMLError("Missing required attribute");
		}
		try {
			
			ns = new SBXMLCore.TElXMLNamespaceMap();
			
			ns.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
			
			// Each matched Action is parsed into its own TElSAMLActionElement and kept in document
			// order.
			tmp_list = Element.SelectNodes("saml:Action", ns);
			if (tmp_list != null) {
				for (i = 0; i <= (tmp_list.Count - 1); i++) {
					tmp = new SBXMLSAMLCore.TElSAMLActionElement();
					
					tmp.LoadFromXML(tmp_list.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
					
					FActions.Add(tmp);
				}
			}
		} finally {
			object obj = tmp_list;
			SBUtils.__Global.FreeAndNil(ref obj);
			tmp_list = null;
			obj = ns;
			SBUtils.__Global.FreeAndNil(ref obj);
			ns = null;
		}
		// Evidence is looked up only after the actions are read. Evidence is optional, and when it
		// is missing FEvidence stays null.
		ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Evidence", "urn:oasis:names:tc:SAML:2.0:assertion");
		if (ChildElement != null) {
			FEvidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
			FEvidence.LoadFromXML(ChildElement);
		} else {
			FEvidence = null;
		}
	}
	
	/// <summary>
	/// Resource is always written as an attribute, then each action, then Evidence when present.
	/// </summary>
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement tmp_el = null;
		SBXMLCore.TElXMLDOMElement result = null;
		int i = 0;
		result = base.SaveToXML(Document, Formatter);
		// Written with no check, whatever FResource currently holds.
		result.SetAttribute("Resource", FResource);
		
		for (i = 0; i <= (FActions.Count - 1); i++) {
			tmp_el = (FActions[i] as SBXMLSAMLCore.TElSAMLActionElement).SaveToXML(Document, Formatter);
			
			result.AppendChild(tmp_el);
		}
		
		// A null Evidence is simply omitted, the same way LoadFromXML leaves it null when the
		// child is missing.
		if (FEvidence != null) {
			tmp_el = FEvidence.SaveToXML(Document, Formatter);
			
			result.AppendChild(tmp_el);
		}
		
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && result != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAuthzDecisionQueryElement", "SaveToXML", "Result: " + result.InnerXML);
		}
		return result;
	}
	
	/// <summary>
	/// Adds an empty action and returns FActions.Add's result for use with the Actions indexer.
	/// </summary>
	public int AddAction() {
		int result = 0;
		result = FActions.Add(new SBXMLSAMLCore.TElSAMLActionElement());
		return result;
	}
	
	public void RemoveAction(int Index) {
		if (Index >= 0 && Index < FActions.Count) {
			FActions.RemoveAt(Index);
		}
	}
	
	public string Resource {
	    get { return FResource;}
	    set { FResource = value;}
	}
	
	/// <summary>
	/// The setter only replaces the reference; the object it holds is later handed to FreeAndNil by
	/// Cleanup.
	/// </summary>
	public SBXMLSAMLCore.TElSAMLEvidenceElement Evidence {
	    get { return FEvidence;}
	    set { FEvidence = value;}
	}
	
	[IndexerName("Actions")]
	public SBXMLSAMLCore.TElSAMLActionElement this[int Index] {
		get { return GetAction(Index); }
	}
	
	public int ActionCount {
		get { return GetActionCount(); }
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// A request that carries a list of AssertionIDRef children after the base request content.
/// </summary>
public class TElSAMLAssertionIDRequestElement : TElSAMLRequestAbstractType {
	protected SBLists.ArrayList FReferences;
	
	/// <summary>
	/// Unlike the other classes, which call FreeList, this passes each reference to FreeAndNil one
	/// by one and then clears the list.
	/// </summary>
	private void  Cleanup() {
		int i = 0;
		SBXMLSAMLCore.TElSAMLAssertionIDRefElement tmp = null;
		for (i = 0; i <= (FReferences.Count - 1); i++) {
			tmp = FReferences[i] as SBXMLSAMLCore.TElSAMLAssertionIDRefElement;
			object obj = tmp;
			SBUtils.__Global.FreeAndNil(ref obj);
			tmp = null;
		}
		// The list object survives so the element can be reused after Clear.
		FReferences.Clear();
	}
	
	protected SBXMLSAMLCore.TElSAMLAssertionIDRefElement GetReference(int Index) {
		SBXMLSAMLCore.TElSAMLAssertionIDRefElement result = null;
		if (Index >= 0 && Index < FReferences.Count) {
			result = (FReferences[Index]) as SBXMLSAMLCore.TElSAMLAssertionIDRefElement;
		} else {
			result = null;
		}
		return result;
	}
	
	protected int GetReferenceCount() {
		int result = 0;
		result = FReferences.Count;
		return result;
	}
	
	
	public TElSAMLAssertionIDRequestElement() {
		FReferences = new SBLists.ArrayList();
		FElementName = "AssertionIDRequest";
	}
	
	public override void  Destroy() {
		Cleanup();
		object list = FReferences;
		SBUtils.__Global.FreeAndNil(ref list);
		FReferences = null;
		base.Destroy();
	}
	
	public override void  Clear() {
		Cleanup();
		base.Clear();
	}
	/// <summary>
	/// Reads the base request, then every assertion-namespace AssertionIDRef child into FReferences
	/// in document order.
	/// </summary>
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
		SBXMLSAMLCore.TElSAMLAssertionIDRefElement tmp = null;
		SBXMLCore.TElXMLNamespaceMap ns = null;
		SBXMLCore.TElXMLNodeSet tmp_list = null;
		int i = 0;
		base.LoadFromXML(Element);
		try {
			
			ns = new SBXMLCore.TElXMLNamespaceMap();
			
			ns.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
			
			tmp_list = Element.SelectNodes("saml:AssertionIDRef", ns);
			if (tmp_list != null) {
				for (i = 0; i <= (tmp_list.Count - 1); i++) {
					tmp = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
					
					tmp.LoadFromXML(tmp_list.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
					
					FReferences.Add(tmp);
				}
			}
		} finally {
			object obj = tmp_list;
			SBUtils.__Global.FreeAndNil(ref obj);
			tmp_list = null;
			obj = ns;
			SBUtils.__Global.FreeAndNil(ref obj);
			ns = null;
		}
	}
	
	/// <summary>
	/// Writes the base request, then each reference, and calls DoAfterSave last.
	/// </summary>
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement tmp_el = null;
		SBXMLCore.TElXMLDOMElement result = null;
		int i = 0;
		result = base.SaveToXML(Document, Formatter);
		
		for (i = 0; i <= (FReferences.Count - 1); i++) {
			tmp_el = (FReferences[i] as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).SaveToXML(Document, Formatter);
			
			result.AppendChild(tmp_el);
		}
		// DoAfterSave is called only after every reference has been appended, so it receives the
		// finished element.
		DoAfterSave(Document, result);
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && result != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAssertionIDRequestElement", "SaveToXML", "Result: " + result.InnerXML);
		}
		return result;
	}
	
	public int AddReference() {
		int result = 0;
		result = FReferences.Add(new SBXMLSAMLCore.TElSAMLAssertionIDRefElement());
		return result;
	}
	
	public void RemoveReference(int Index) {
		if (Index >= 0 && Index < FReferences.Count) {
			FReferences.RemoveAt(Index);
		}
	}
	
	[IndexerName("References")]
	public SBXMLSAMLCore.TElSAMLAssertionIDRefElement this[int Index] {
		get { return GetReference(Index); }
	}
	
	public int ReferenceCount {
		get { return GetReferenceCount(); }
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// Sets only the element name; all content handling comes from TElSAMLSubjectQueryAbstractType.
/// </summary>
public class TElSAMLSubjectQueryElement : TElSAMLSubjectQueryAbstractType {
	public TElSAMLSubjectQueryElement() {
		FElementName = "SubjectQuery";
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// A logout request holding one identifier (base, name or encrypted ID), an optional Reason, an
/// optional NotOnOrAfter time and any number of SessionIndex strings.
/// </summary>
public class TElSAMLLogoutRequestElement : TElSAMLRequestAbstractType {
	protected string FReason;
	/// <summary>
	/// EmptyDateTime() serves as the "not set" marker, which SaveToXML compares against.
	/// </summary>
	protected DateTime FNotOnOrAfter;
	/// <summary>
	/// Declared as the shared TElSAMLID type; LoadFromXML stores one of three subclasses depending
	/// on which child element it finds.
	/// </summary>
	protected SBXMLSAMLCore.TElSAMLID FNameID;
	/// <summary>
	/// Plain strings from SessionIndex children; this object creates the list and keeps it until
	/// Destroy.
	/// </summary>
	protected SBStringList.TElStringList FSessionIndexes;
	
	/// <summary>
	/// The identifier and Reason are released and the session list is emptied, but FNotOnOrAfter is
	/// not reset here.
	/// </summary>
	private void  Cleanup() {
	    object nameID = FNameID;
	    SBUtils.__Global.FreeAndNil(ref nameID);
	    FNameID = null;
	    SBUtils.__Global.ReleaseString( ref FReason);
	    FSessionIndexes.Clear();
	}
	
	
	public TElSAMLLogoutRequestElement() {
		FSessionIndexes = new SBStringList.TElStringList();
		FElementName = "LogoutRequest";
		FReason = SBStrUtils.__Global.EmptyString;
		FNotOnOrAfter = SBUtils.__Global.EmptyDateTime();
	}
	
	public override void  Destroy() {
		Cleanup();
		object list = FSessionIndexes;
		SBUtils.__Global.FreeAndNil(ref list);
		FSessionIndexes = null;
		base.Destroy();
	}
	
	public override void  Clear() {
		Cleanup();
		base.Clear();
	}
	/// <summary>
	/// Reads optional attributes first, then exactly one identifier child, then the SessionIndex
	/// children.
	/// </summary>
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
		SBXMLCore.TElXMLDOMElement ChildElement = null;
		SBXMLCore.TElXMLNamespaceMap ns = null;
		SBXMLCore.TElXMLNodeSet tmp_list = null;
		SBXMLCore.TElXMLDOMNode attr = null;
		int i = 0;
		base.LoadFromXML(Element);
		// A missing Reason leaves FReason at its current value.
		attr = Element.Attributes.GetNamedItem("Reason");
		if (attr != null) {
			FReason = (attr as SBXMLCore.TElXMLDOMAttr).Value;
		}
		// The attribute text is converted with XMLStringToDateTime; when absent the field keeps
		// its current value.
		attr = Element.Attributes.GetNamedItem("NotOnOrAfter");
		if (attr != null) {
			FNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime((attr as SBXMLCore.TElXMLDOMAttr).Value);
		}
		// Identifier children are tried in a fixed order, BaseID, then NameID, then EncryptedID;
		// the first one found is used and the rest are ignored.
		ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "BaseID", "urn:oasis:names:tc:SAML:2.0:assertion");
		if (ChildElement != null) {
			FNameID = new TElSAMLBaseIDElement();
			FNameID.LoadFromXML(ChildElement);
		} else {
			ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (ChildElement != null) {
				FNameID = new TElSAMLNameIDElement();
				FNameID.LoadFromXML(ChildElement);
			} else {
				ChildElement = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (ChildElement != null) {
					FNameID = new TElSAMLEncryptedIDElement();
					FNameID.LoadFromXML(ChildElement);
				}
			}
		}
		// A request with none of the three identifier children is rejected with code 725009.
		if (FNameID == null) {
			throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
		try {
			
			ns = new SBXMLCore.TElXMLNamespaceMap();
			
			ns.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
			
			// SessionIndex children are in the protocol namespace; each one's text is appended in
			// document order.
			tmp_list = Element.SelectNodes("samlp:SessionIndex", ns);
			if (tmp_list != null) {
				for (i = 0; i <= (tmp_list.Count - 1); i++) {
					FSessionIndexes.Add((tmp_list.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement).TextContent);
				}
			}
		} finally {
			object obj = tmp_list;
			SBUtils.__Global.FreeAndNil(ref obj);
			tmp_list = null;
			obj = ns;
			SBUtils.__Global.FreeAndNil(ref obj);
			ns = null;
		}
	}
	
	/// <summary>
	/// Writes the base request, the optional attributes, the identifier, then one SessionIndex per
	/// stored string, and calls DoAfterSave last.
	/// </summary>
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement tmp_el = null;
		SBXMLCore.TElXMLDOMElement result = null;
		int i = 0;
		result = base.SaveToXML(Document, Formatter);
		// Reason is written only when it differs from EmptyString.
		if (FReason != SBStrUtils.__Global.EmptyString) {
			result.SetAttribute("Reason", FReason);
		}
		// NotOnOrAfter is written only when it differs from the EmptyDateTime() marker, so a
		// default instance carries no time attribute.
		if (!(SBUtils.__Global.DateTimeEquals(FNotOnOrAfter, SBUtils.__Global.EmptyDateTime()))) {
			result.SetAttribute("NotOnOrAfter", SBXMLSAMLCore.__Global.DateTimeToString(FNotOnOrAfter));
		}
		// NameID has no null check here, so it must be assigned before saving.
		tmp_el = FNameID.SaveToXML(Document, Formatter);
		
		result.AppendChild(tmp_el);
		
		// Each string becomes its own SessionIndex element in list order; an empty list writes
		// none.
		for (i = 0; i <= (FSessionIndexes.Count - 1); i++) {
			
			tmp_el = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "SessionIndex");
			tmp_el.TextContent = FSessionIndexes[i];
			result.AppendChild(tmp_el);
		}
		// DoAfterSave is called only once the identifier and all session indexes have been
		// appended.
		DoAfterSave(Document, result);
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && result != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLLogoutRequestElement", "SaveToXML", "Result: " + result.InnerXML);
		}
		return result;
	}
	
	public SBXMLSAMLCore.TElSAMLID NameID {
	    get { return FNameID;}
	    set { FNameID = value;}
	}
	
	public string Reason {
	    get { return FReason;}
	    set { FReason = value;}
	}
	
	public DateTime NotOnOrAfter {
	    get { return FNotOnOrAfter;}
	    set { FNotOnOrAfter = value;}
	}
	
	/// <summary>
	/// Read-only: callers change the contents of the returned list, not which list this object
	/// uses.
	/// </summary>
	public SBStringList.TElStringList SessionIndexes {
		get { return FSessionIndexes; }
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// A request carrying a single Artifact text child after the base request content.
/// </summary>
public class TElSAMLArtifactResolveElement : TElSAMLRequestAbstractType {
	protected string FArtifact;
	private void  Cleanup() {
	    SBUtils.__Global.ReleaseString( ref FArtifact);
	}
    
    public TElSAMLArtifactResolveElement() {
	    FElementName = "ArtifactResolve";
	    FArtifact = SBStrUtils.__Global.EmptyString;
	    
	}

	
	public override void  Destroy() {
		Cleanup();
		base.Destroy();
	}
	
	public override void  Clear() {
		Cleanup();
		base.Clear();
	}
	/// <summary>
	/// Loads the base request, then requires an Artifact child in the protocol namespace.
	/// </summary>
	public override void  LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
		SBXMLCore.TElXMLDOMElement el = null;
		base.LoadFromXML(Element);
		// When the Artifact child is missing, LoadFromXML raises error 725009 instead of keeping
		// an empty value.
		el = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Artifact", "urn:oasis:names:tc:SAML:2.0:protocol");
		if (el != null) {
			FArtifact = el.TextContent;
		} else {
			throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
		}
	}
	
	/// <summary>
	/// Appends an Artifact child only when FArtifact differs from EmptyString, then calls
	/// DoAfterSave.
	/// </summary>
	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement tmp_el = null;
		SBXMLCore.TElXMLDOMElement result = null;
		result = base.SaveToXML(Document, Formatter);
		// A default instance, whose artifact equals EmptyString, is written with no Artifact
		// child.
		if (FArtifact != SBStrUtils.__Global.EmptyString) {
			tmp_el = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "Artifact");
			tmp_el.TextContent = FArtifact;
			result.AppendChild(tmp_el);
		}
		DoAfterSave(Document, result);
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > SBDumper.TSBDumperDetailLevel.ddlNone && result != null) {
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLArtifactResolveElement", "SaveToXML", "Result: " + result.InnerXML);
		}
		return result;
	}
	
	public string Artifact {
	    get { return FArtifact;}
	    set { FArtifact = value;}
	}

}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// Adds only its element name; status handling comes from TElSAMLStatusResponseType, and Destroy
/// just forwards to it.
/// </summary>
public class TElSAMLManageNameIDResponseElement : TElSAMLStatusResponseType {
	public TElSAMLManageNameIDResponseElement() {
		FElementName = "ManageNameIDResponse";
	}
	
	public override void  Destroy() {
		base.Destroy();
	}
}
}

namespace SBXMLSAMLProtocol {

/// <summary>
/// Like the class above, this sets only the LogoutResponse element name and leaves all content to
/// the status response base type.
/// </summary>
public class TElSAMLLogoutResponseElement : TElSAMLStatusResponseType {
	public TElSAMLLogoutResponseElement() {
		FElementName = "LogoutResponse";
	}
	
	public override void  Destroy() {
		base.Destroy();
	}
}
}
