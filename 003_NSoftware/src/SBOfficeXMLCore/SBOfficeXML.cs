/*
 * Reads and writes the Office Open XML core-properties part, and reads the XPS fixed-document,
 * page-content, document-sequence and signature-definition elements into plain objects. Every
 * LoadFromXML here first clears the object, rejects a null or wrongly named or namespaced element,
 * keeps the element in FXMLElement, then pulls attributes and child elements into fields. Core
 * properties and signature definitions can also build their element back; the three fixed-document
 * classes throw on save. Core properties also report changes by combining the inherited modified
 * flag with the flags of six Dublin Core literal objects.
 */
using System;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBStrUtils;
using SBStringList;
using SBLists;
using SBOfficeCommon;
#pragma warning disable 1591, 1573, 219

namespace SBOfficeXMLCore {
	
	/// <summary>
	/// Holds the document metadata block: five plain-text values stored as strings, and six Dublin
	/// Core values stored as literal objects that load, save and track changes themselves.
	/// </summary>
	public class TElOfficeOpenXMLCoreProperties : TElOfficeOpenXMLElement {
		
		/// <summary>
		/// The plain-text values start as the library's empty XML string; SaveToXML writes none of
		/// them while it is null or has zero length.
		/// </summary>
		private string FCategory;
		
		private string FContentStatus;
		
		/// <summary>
		/// Created once in the constructor and never replaced, so references handed out by the
		/// read-only properties stay valid across Clear and LoadFromXML.
		/// </summary>
		private TElOfficeXMLDCSimpleLiteral FCreator;
		
		private TElOfficeXMLDCSimpleLiteral FDescription;
		
		private TElOfficeXMLDCSimpleLiteral FIdentifier;
		
		private TElOfficeXMLDCSimpleLiteral FLanguage;
		
		private string FLastModifiedBy;
		
		private string FRevision;
		
		private TElOfficeXMLDCSimpleLiteral FSubject;
		
		private TElOfficeXMLDCSimpleLiteral FTitle;
		
		private string FVersion;
		
		/// <summary>
		/// Bundles the target document and formatter so SaveToXML can pass both to the static
		/// AppendTextElement helper in one ref argument.
		/// </summary>
		private struct TSaveToXMLState {
			public TElXMLDOMDocument Document;
			public TElXMLCustomFormatter Formatter;
		}
		
		/// <summary>
		/// The string setters raise the inherited modified flag; the literal-backed values have no
		/// setters here and are edited through the objects the properties return.
		/// </summary>
		private void  SetCategory(string Value){
			FCategory = Value;
			FModified = true;
		}
		
		private void  SetContentStatus(string Value){
			FContentStatus = Value;
			FModified = true;
		}
		
		private void  SetLastModifiedBy(string Value){
			FLastModifiedBy = Value;
			FModified = true;
		}
		
		private void  SetRevision(string Value){
			FRevision = Value;
			FModified = true;
		}
		
		private void  SetVersion(string Value){
			FVersion = Value;
			FModified = true;
		}
		
		/// <summary>
		/// Reports true as soon as the inherited flag is set; otherwise it is true if any of the
		/// six literals reports a change, so editing Title alone still marks the whole block
		/// modified.
		/// </summary>
		protected override bool  GetIsModified(){
			bool Result = base.GetIsModified();
			if (Result)
				return Result;
			Result = FCreator.IsModified || FDescription.IsModified || FIdentifier.IsModified || FLanguage.IsModified || FSubject.IsModified || FTitle.IsModified;
			return Result;
		}
		
		/// <summary>
		/// Setting true touches only the inherited flag. Setting false also resets all six
		/// literals, because GetIsModified ORs them in and would otherwise keep reporting true.
		/// </summary>
		protected override void  SetIsModified(bool Value){
			base.SetIsModified(Value);
			if (Value)
				return;
			FCreator.IsModified = false;
			FDescription.IsModified = false;
			FIdentifier.IsModified = false;
			FLanguage.IsModified = false;
			FSubject.IsModified = false;
			FTitle.IsModified = false;
		}
		
		/// <summary>
		/// Each literal is given the local name it reads and writes, matching the Dublin Core child
		/// names that LoadFromXML looks up.
		/// </summary>
		public  TElOfficeOpenXMLCoreProperties():base(){
			FCategory = SBXMLDefs.__Global.EmptyXMLString;
			FContentStatus = SBXMLDefs.__Global.EmptyXMLString;
			FCreator = new TElOfficeXMLDCSimpleLiteral("creator");
			FDescription = new TElOfficeXMLDCSimpleLiteral("description");
			FIdentifier = new TElOfficeXMLDCSimpleLiteral("identifier");
			FLanguage = new TElOfficeXMLDCSimpleLiteral("language");
			FLastModifiedBy = SBXMLDefs.__Global.EmptyXMLString;
			FRevision = SBXMLDefs.__Global.EmptyXMLString;
			FSubject = new TElOfficeXMLDCSimpleLiteral("subject");
			FTitle = new TElOfficeXMLDCSimpleLiteral("title");
			FVersion = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// Frees the six literals, passing each through an object variable for the by-ref call and
		/// copying the result back into the field, then releases the five strings before the
		/// inherited cleanup.
		/// </summary>
		public override void  Destroy(){
			object Obj;
			Obj = FTitle;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FTitle = Obj as TElOfficeXMLDCSimpleLiteral;
			Obj = FSubject;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubject = Obj as TElOfficeXMLDCSimpleLiteral;
			Obj = FLanguage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FLanguage = Obj as TElOfficeXMLDCSimpleLiteral;
			Obj = FIdentifier;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIdentifier = Obj as TElOfficeXMLDCSimpleLiteral;
			Obj = FDescription;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDescription = Obj as TElOfficeXMLDCSimpleLiteral;
			Obj = FCreator;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCreator = Obj as TElOfficeXMLDCSimpleLiteral;
			SBUtils.__Global.ReleaseString(ref FCategory);
			SBUtils.__Global.ReleaseString(ref FContentStatus);
			SBUtils.__Global.ReleaseString(ref FLastModifiedBy);
			SBUtils.__Global.ReleaseString(ref FRevision);
			SBUtils.__Global.ReleaseString(ref FVersion);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Resets the strings to the empty XML string and clears the literals in place rather than
		/// recreating them.
		/// </summary>
		public override void  Clear(){
			base.Clear();
			FCategory = SBXMLDefs.__Global.EmptyXMLString;
			FContentStatus = SBXMLDefs.__Global.EmptyXMLString;
			FCreator.Clear();
			FDescription.Clear();
			FIdentifier.Clear();
			FLanguage.Clear();
			FLastModifiedBy = SBXMLDefs.__Global.EmptyXMLString;
			FRevision = SBXMLDefs.__Global.EmptyXMLString;
			FSubject.Clear();
			FTitle.Clear();
			FVersion = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// Starts from Clear, so any value whose child element is missing from the input stays
		/// empty instead of keeping an earlier value.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element){
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			else if (!((Element is TElXMLDOMElement) && (Element.LocalName == "coreProperties") && (Element.NamespaceURI == "http://schemas.openxmlformats.org/package/2006/metadata/core-properties")))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			// Stored only after both checks pass, so a rejected element never becomes FXMLElement.
			FXMLElement = Element;
			TElXMLDOMElement LocalElement;
			// Category, contentStatus, lastModifiedBy, revision and version come from the
			// core-properties namespace as plain text; the others come from the Dublin Core
			// elements namespace and are handed to the matching literal.
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "category", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "");
			if (LocalElement != null)
				FCategory = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "contentStatus", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "");
			if (LocalElement != null)
				FContentStatus = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
			// Each literal parses its own element, so any attribute or text handling it does stays
			// inside that class.
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "creator", "http://purl.org/dc/elements/1.1/", "");
			if (LocalElement != null)
				FCreator.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "description", "http://purl.org/dc/elements/1.1/", "");
			if (LocalElement != null)
				FDescription.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "identifier", "http://purl.org/dc/elements/1.1/", "");
			if (LocalElement != null)
				FIdentifier.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "language", "http://purl.org/dc/elements/1.1/", "");
			if (LocalElement != null)
				FLanguage.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "lastModifiedBy", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "");
			if (LocalElement != null)
				FLastModifiedBy = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "revision", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "");
			if (LocalElement != null)
				FRevision = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "subject", "http://purl.org/dc/elements/1.1/", "dc");
			if (LocalElement != null)
				FSubject.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "title", "http://purl.org/dc/elements/1.1/", "dc");
			if (LocalElement != null)
				FTitle.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "version", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "");
			if (LocalElement != null)
				FVersion = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
		}
		
		/// <summary>
		/// Builds a new coreProperties element in the given document and appends one child per
		/// non-empty value, in the same order that LoadFromXML reads them.
		/// </summary>
		public override TElXMLDOMElement  SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter){
			TSaveToXMLState Self;
			Self = new TSaveToXMLState();
			Self.Document = Document;
			Self.Formatter = Formatter;
			if (Self.Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Result;
			// A null document has already raised an error, so the element can be created without
			// further checks; the new element replaces FXMLElement.
			Result = Self.Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "coreProperties");
			FXMLElement = Result;
			// Declares the dc, dcterms and xsi prefixes on the root so the children can use them.
			Result.SetAttributeNS("", "dc", "http://purl.org/dc/elements/1.1/");
			Result.SetAttributeNS("", "dcterms", "http://purl.org/dc/terms/");
			Result.SetAttributeNS("", "xsi", "http://www.w3.org/2001/XMLSchema-instance");
			// A value that is null or has zero length is skipped entirely; for example, Category
			// set to an empty string produces no category child.
			if ((FCategory != null) && (FCategory.Length > 0))
				AppendTextElement(ref Self, Result, "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "category", FCategory);
			if ((FContentStatus != null) && (FContentStatus.Length > 0))
				AppendTextElement(ref Self, Result, "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "contentStatus", FContentStatus);
			// Literals decide for themselves whether they hold anything to write; an empty one
			// adds nothing to the output.
			if (!FCreator.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Self.Formatter, Result, FCreator, Self.Document);
			if (!FDescription.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Self.Formatter, Result, FDescription, Self.Document);
			if (!FIdentifier.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Self.Formatter, Result, FIdentifier, Self.Document);
			if (!FLanguage.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Self.Formatter, Result, FLanguage, Self.Document);
			if ((FLastModifiedBy != null) && (FLastModifiedBy.Length > 0))
				AppendTextElement(ref Self, Result, "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "lastModifiedBy", FLastModifiedBy);
			if ((FRevision != null) && (FRevision.Length > 0))
				AppendTextElement(ref Self, Result, "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "revision", FRevision);
			if (!FSubject.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Self.Formatter, Result, FSubject, Self.Document);
			if (!FTitle.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Self.Formatter, Result, FTitle, Self.Document);
			if ((FVersion != null) && (FVersion.Length > 0))
				AppendTextElement(ref Self, Result, "http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "version", FVersion);
			return Result;
		}
		
		/// <summary>
		/// Creates the namespaced element and lets the formatter append it with its text under
		/// Parent; the final argument is passed to the formatter as zero.
		/// </summary>
		private static void  AppendTextElement(ref TSaveToXMLState Self, TElXMLDOMElement Parent, string NSURI, string ElementName, string Value){
			TElXMLDOMElement LocalElement;
			LocalElement = Self.Document.CreateElementNS(NSURI, ElementName);
			TElXMLCustomFormatter.AppendElementWithText(Self.Formatter, Parent, LocalElement, Value, 0);
		}
		
		public string Category { 
			get { return FCategory; }
			set { SetCategory(value); }
		}
		
		public string ContentStatus { 
			get { return FContentStatus; }
			set { SetContentStatus(value); }
		}
		
		/// <summary>
		/// The read-only literal properties return the live object owned by this instance; callers
		/// must not free it, since Destroy does.
		/// </summary>
		public TElOfficeXMLDCSimpleLiteral Creator { 
			get { return FCreator; }
		}
		
		public TElOfficeXMLDCSimpleLiteral Description { 
			get { return FDescription; }
		}
		
		public TElOfficeXMLDCSimpleLiteral Identifier { 
			get { return FIdentifier; }
		}
		
		public TElOfficeXMLDCSimpleLiteral Language { 
			get { return FLanguage; }
		}
		
		public string LastModifiedBy { 
			get { return FLastModifiedBy; }
			set { SetLastModifiedBy(value); }
		}
		
		public string Revision { 
			get { return FRevision; }
			set { SetRevision(value); }
		}
		
		public TElOfficeXMLDCSimpleLiteral Subject { 
			get { return FSubject; }
		}
		
		public TElOfficeXMLDCSimpleLiteral Title { 
			get { return FTitle; }
		}
		
		public string Version { 
			get { return FVersion; }
			set { SetVersion(value); }
		}
	}
	
	/// <summary>
	/// Reads an XPS fixed document as an ordered list of page-content objects.
	/// </summary>
	internal class TElOfficeXMLFixedDocument : TElXMLCustomElement {
		
		/// <summary>
		/// Owns its page-content objects: Delete, Clear and Destroy free them.
		/// </summary>
		private SBLists.ArrayList FPageContents;
		
		/// <summary>
		/// Indexes outside the range from 0 to Count minus 1 raise an error that includes the
		/// index, rather than returning null.
		/// </summary>
		private TElOfficeXMLPageContent GetPageContent(int Index){
			TElOfficeXMLPageContent Result;
			if ((Index >= 0) && (Index < Count))
				Result = FPageContents[Index] as TElOfficeXMLPageContent;
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
			return Result;
		}
		
		private int  GetPageContentCount(){
			int Result = FPageContents.Count;
			return Result;
		}
		
		public  TElOfficeXMLFixedDocument():base(){
			FPageContents = new SBLists.ArrayList();
		}
		
		public override void  Destroy(){
			Clear();
			object Obj = FPageContents;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FPageContents = Obj as SBLists.ArrayList;
			base.Destroy();
		}
		
		/// <summary>
		/// A null page returns -1 and is not stored; otherwise the page is appended with no
		/// duplicate check and its new index is returned. The list then owns it.
		/// </summary>
		public int  Add(TElOfficeXMLPageContent PageContent){
			int Result;
			if (PageContent != null)
				Result = FPageContents.Add(PageContent);
			else
				Result = -1;
			return Result;
		}
		
		/// <summary>
		/// Frees the page before removing its slot, so any reference the caller still holds to it
		/// must not be used afterwards.
		/// </summary>
		public void  Delete(int Index){
			if ((Index >= 0) && (Index < Count)) {
				(FPageContents[Index] as TElOfficeXMLPageContent).Free();
				FPageContents.RemoveAt(Index);
			}
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
		}
		
		/// <summary>
		/// Frees each page and nulls its slot before emptying the list, so no freed object stays
		/// reachable through the list.
		/// </summary>
		public override void  Clear(){
			base.Clear();
			for (int i = 0, stop = FPageContents.Count - 1; i <= stop; i++) {
				(FPageContents[i] as TElOfficeXMLPageContent).Free();
				FPageContents[i] = null;
			}
			FPageContents.Clear();
		}
		
		/// <summary>
		/// Rejects anything but a FixedDocument element in the XPS namespace, then loads each
		/// PageContent child in document order.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element){
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			else if (!((Element is TElXMLDOMElement) && (Element.LocalName == "FixedDocument") && __Global.oxpsNamespace.IsEqual(Element.NamespaceURI)))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			TElXMLDOMNode Node;
			TElOfficeXMLPageContent LocalPageContent;
			Node = Element.FirstChild;
			while (Node != null) {
				// A NodeType of 1 is an element node, so text, comments and other node kinds
				// between pages are passed over.
				if ((Node.NodeType == 1) && (Node.LocalName == "PageContent") && __Global.oxpsNamespace.IsEqual(Element.NamespaceURI)) {
					LocalPageContent = new TElOfficeXMLPageContent();
					// If one page fails to load it is freed and the error is rethrown; pages added
					// before it stay in the list.
					try {
						LocalPageContent.LoadFromXML(Node as TElXMLDOMElement);
						FPageContents.Add(LocalPageContent);
					}
					catch (Exception) {
						object Obj = LocalPageContent;
						SBUtils.__Global.FreeAndNil(ref Obj);
						LocalPageContent = Obj as TElOfficeXMLPageContent;
						throw;
					}
				}
				Node = Node.NextSibling;
			}
		}
		
		public override TElXMLDOMElement  SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter){
			throw new EElOfficeXMLError(733186, "Not implemented");
		}
		
		public int Count { 
			get { return GetPageContentCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("PageContents")]
		public TElOfficeXMLPageContent this[int Index]{
			get{ return GetPageContent(Index);}
		}
	}
	
	/// <summary>
	/// Reads one XPS page reference: its Source, Width and Height attributes and the names of its
	/// link targets.
	/// </summary>
	internal class TElOfficeXMLPageContent : TElXMLCustomElement {
		
		/// <summary>
		/// Holds link-target names without duplicates; AddLinkTarget enforces this.
		/// </summary>
		private TElStringList FLinkTargets;
		
		private string FSource;
		
		private int FWidth;
		
		private int FHeight;
		
		private string GetLinkTarget(int Index){
			string Result = FLinkTargets[Index];
			return Result;
		}
		
		private int  GetLinkTargetCount(){
			int Result = FLinkTargets.Count;
			return Result;
		}
		
		public  TElOfficeXMLPageContent():base(){
			FLinkTargets = new TElStringList();
			FSource = SBXMLDefs.__Global.EmptyXMLString;
			FHeight = 0;
			FWidth = 0;
		}
		
		public override void  Destroy(){
			object Obj = FLinkTargets;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FLinkTargets = Obj as TElStringList;
			SBUtils.__Global.ReleaseString(ref FSource);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Returns -1 for a null or empty name. An existing name returns its current index without
		/// adding it again; for example, adding "a", "b", then "a" returns 0, 1, then 0 and leaves
		/// a count of 2.
		/// </summary>
		public int  AddLinkTarget(string Name){
			string LocalName;
			LocalName = Name;
			int Result;
			if ((LocalName == null) || (LocalName.Length <= 0)) {
				Result = -1;
				return Result;
			}
			Result = FLinkTargets.IndexOf(LocalName);
			if (Result < 0)
				Result = FLinkTargets.Add(LocalName);
			SBUtils.__Global.ReleaseString(ref LocalName);
			return Result;
		}
		
		public void  DeleteLinkTarget(int Index){
			FLinkTargets.RemoveAt(Index);
		}
		
		public override void  Clear(){
			base.Clear();
			FLinkTargets.Clear();
			FSource = SBXMLDefs.__Global.EmptyXMLString;
			FHeight = 0;
			FWidth = 0;
		}
		
		/// <summary>
		/// Rejects anything but a PageContent element in the XPS namespace, then reads its
		/// attributes and any link targets.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element){
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			else if (!((Element is TElXMLDOMElement) && (Element.LocalName == "PageContent") && __Global.oxpsNamespace.IsEqual(Element.NamespaceURI)))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			// Width and Height fall back to 0 when the attribute is missing or not an integer; for
			// example, Width="abc" gives 0.
			FSource = Element["Source"];
			FWidth = SBStrUtils.__Global.StrToIntDef(Element["Width"], 0);
			FHeight = SBStrUtils.__Global.StrToIntDef(Element["Height"], 0);
			TElXMLDOMNode Node;
			TElXMLDOMElement LinkTargetsCollection;
			// Link targets sit under a PageContent.LinkTargets child element in the same namespace
			// as the page; without that child the list stays empty.
			LinkTargetsCollection = SBXMLUtils.__Global.FindChildElement(Element, "PageContent.LinkTargets", Element.NamespaceURI, "");
			if (LinkTargetsCollection != null) {
				for (Node = LinkTargetsCollection.FirstChild; Node != null; Node = Node.NextSibling) {
					// Each LinkTarget element in the XPS namespace contributes its Name attribute
					// through AddLinkTarget, so empty and repeated names are dropped.
					if ((Node.NodeType == 1) && (Node.LocalName == "LinkTarget") && __Global.oxpsNamespace.IsEqual(Node.NamespaceURI))
						AddLinkTarget((Node as TElXMLDOMElement)["Name"]);
				}
			}
		}
		
		public override TElXMLDOMElement  SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter){
			throw new EElOfficeXMLError(733186, "Not implemented");
		}
		
		/// <summary>
		/// These setters assign the field directly and raise no modified flag.
		/// </summary>
		public string Source { 
			get { return FSource; }
			set  { this.FSource = value; } 
		}
		
		public int Width { 
			get { return FWidth; }
			set  { this.FWidth = value; } 
		}
		
		public int Height { 
			get { return FHeight; }
			set  { this.FHeight = value; } 
		}
		
		public int LinkTargetCount { 
			get { return GetLinkTargetCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("LinkTargets")]
		public string this[int Index]{
			get{ return GetLinkTarget(Index);}
		}
	}
	
	/// <summary>
	/// Reads an XPS document sequence as an ordered list of document source references.
	/// </summary>
	internal class TElOfficeXMLFixedDocumentSequence : TElXMLCustomElement {
		
		private TElStringList FDocumentReferences;
		
		private int  GetDocumentReferenceCount(){
			int Result = FDocumentReferences.Count;
			return Result;
		}
		
		private string GetDocumentReference(int Index){
			string Result = FDocumentReferences[Index];
			return Result;
		}
		
		public  TElOfficeXMLFixedDocumentSequence():base(){
			FDocumentReferences = new TElStringList();
		}
		
		public override void  Destroy(){
			object Obj = FDocumentReferences;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDocumentReferences = Obj as TElStringList;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Like AddLinkTarget: null or empty gives -1, and a reference already in the list returns
		/// its existing index instead of being added again.
		/// </summary>
		public int  Add(string DocRef){
			string LocalDocRef;
			LocalDocRef = DocRef;
			int Result;
			if ((LocalDocRef == null) || (LocalDocRef.Length <= 0)) {
				Result = -1;
				return Result;
			}
			Result = FDocumentReferences.IndexOf(LocalDocRef);
			if (Result < 0)
				Result = FDocumentReferences.Add(LocalDocRef);
			SBUtils.__Global.ReleaseString(ref LocalDocRef);
			return Result;
		}
		
		public void  Delete(int Index){
			FDocumentReferences.RemoveAt(Index);
		}
		
		public override void  Clear(){
			base.Clear();
			FDocumentReferences.Clear();
		}
		
		/// <summary>
		/// Rejects anything but a FixedDocumentSequence element in the XPS namespace, then collects
		/// the Source attribute of each DocumentReference child element.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element){
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			else if (!((Element is TElXMLDOMElement) && (Element.LocalName == "FixedDocumentSequence") && __Global.oxpsNamespace.IsEqual(Element.NamespaceURI)))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			TElXMLDOMNode Node;
			for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling) {
				if ((Node.NodeType == 1) && (Node.LocalName == "DocumentReference") && __Global.oxpsNamespace.IsEqual(Node.NamespaceURI))
					Add((Node as TElXMLDOMElement)["Source"]);
			}
		}
		
		public override TElXMLDOMElement  SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter){
			throw new EElOfficeXMLError(733186, "Not implemented");
		}
		
		public int Count { 
			get { return GetDocumentReferenceCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("DocumentReferences")]
		public string this[int Index]{
			get{ return GetDocumentReference(Index);}
		}
	}
	
	/// <summary>
	/// Describes one requested signature spot: who should sign, where, by when and with what
	/// intent, plus the spot's position on the page.
	/// </summary>
	public class TElOfficeXMLSignatureDefinition : TElXMLCustomElement {
		
		private string FIntent;
		
		private string FSignBy;
		
		private string FSigningLocation;
		
		private string FSignerName;
		
		private string FSpotID;
		
		private TElOfficeXMLSpotLocation FSpotLocation;
		
		/// <summary>
		/// Parses the stored SignBy text on each read, so the result follows whatever string was
		/// last loaded or assigned.
		/// </summary>
		private DateTime GetSignByUTC(){
			DateTime Result = SBXMLUtils.__Global.XMLStringToDateTime(FSignBy);
			return Result;
		}
		
		/// <summary>
		/// Stores the date as XML date-time text with a fractional-seconds part, replacing any
		/// earlier SignBy string.
		/// </summary>
		private void  SetSignByUTC(DateTime Value){
			FSignBy = SBXMLUtils.__Global.DateTimeToXMLString(Value, TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction);
		}
		
		public  TElOfficeXMLSignatureDefinition():base(){
			FSpotLocation = new TElOfficeXMLSpotLocation();
			FIntent = SBXMLDefs.__Global.EmptyXMLString;
			FSignBy = SBXMLDefs.__Global.EmptyXMLString;
			FSignerName = SBXMLDefs.__Global.EmptyXMLString;
			FSigningLocation = SBXMLDefs.__Global.EmptyXMLString;
			FSpotID = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void  Destroy(){
			object Obj = FSpotLocation;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSpotLocation = Obj as TElOfficeXMLSpotLocation;
			SBUtils.__Global.ReleaseString(ref FIntent);
			SBUtils.__Global.ReleaseString(ref FSignBy);
			SBUtils.__Global.ReleaseString(ref FSignerName);
			SBUtils.__Global.ReleaseString(ref FSigningLocation);
			SBUtils.__Global.ReleaseString(ref FSpotID);
			
			base.Destroy();
		}
		
		public override void  Clear(){
			base.Clear();
			FSpotLocation.Clear();
			FIntent = SBXMLDefs.__Global.EmptyXMLString;
			FSignBy = SBXMLDefs.__Global.EmptyXMLString;
			FSignerName = SBXMLDefs.__Global.EmptyXMLString;
			FSigningLocation = SBXMLDefs.__Global.EmptyXMLString;
			FSpotID = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// Rejects anything but a SignatureDefinition element in the signature-definitions
		/// namespace; SpotID and SignerName come from attributes, the rest from child elements.
		/// </summary>
		public override void  LoadFromXML(TElXMLDOMElement Element){
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			else if (!((Element is TElXMLDOMElement) && (Element.LocalName == "SignatureDefinition") && __Global.oxpsSignatureDefinitionsNamespace.IsEqual(Element.NamespaceURI)))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			FSpotID = Element["SpotID"];
			FSignerName = Element["SignerName"];
			TElXMLDOMElement LocalElement;
			// Children are looked up in the parent element's own namespace; any that are missing
			// keep the empty values set by Clear.
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "SpotLocation", Element.NamespaceURI, "");
			if (LocalElement != null)
				FSpotLocation.LoadFromXML(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "Intent", Element.NamespaceURI, "");
			if (LocalElement != null)
				FIntent = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "SignBy", Element.NamespaceURI, "");
			if (LocalElement != null)
				FSignBy = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
			LocalElement = SBXMLUtils.__Global.FindChildElement(Element, "SigningLocation", Element.NamespaceURI, "");
			if (LocalElement != null)
				FSigningLocation = SBXMLUtils.__Global.GetStrictTextFromXMLElement(LocalElement);
		}
		
		/// <summary>
		/// Builds a new SignatureDefinition element in the default version of the
		/// signature-definitions namespace and makes it FXMLElement.
		/// </summary>
		public override TElXMLDOMElement  SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter){
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Element;
			Element = Document.CreateElementNS(__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "SignatureDefinition");
			FXMLElement = Element;
			Element["SpotID"] = FSpotID;
			Element["SignerName"] = FSignerName;
			// The spot location is written only when it has a non-empty PageURI; otherwise that
			// child is omitted.
			if ((FSpotLocation.PageURI != null) && (FSpotLocation.PageURI.Length > 0))
				TElXMLCustomFormatter.AppendElement(Formatter, Element, FSpotLocation, Document);
			TElXMLDOMElement LocalElement;
			// Intent, SignBy and SigningLocation are written on every call, even when their text
			// is empty, unlike the optional spot location.
			LocalElement = Document.CreateElementNS(__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "Intent");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Element, LocalElement, FIntent, 0);
			LocalElement = Document.CreateElementNS(__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "SignBy");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Element, LocalElement, FSignBy, 0);
			LocalElement = Document.CreateElementNS(__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "SigningLocation");
			TElXMLCustomFormatter.AppendElementWithText(Formatter, Element, LocalElement, FSigningLocation, 0);
			return Element;
		}
		
		public string Intent { 
			get { return FIntent; }
			set  { this.FIntent = value; } 
		}
		
		public string SignBy { 
			get { return FSignBy; }
			set  { this.FSignBy = value; } 
		}
		
		/// <summary>
		/// Converts between DateTime and the stored SignBy string, so reading it after SignBy is
		/// set to text in another format depends on how that text parses.
		/// </summary>
		public DateTime SignByUTC { 
			get { return GetSignByUTC(); }
			set { SetSignByUTC(value); }
		}
		
		public string SigningLocation { 
			get { return FSigningLocation; }
			set  { this.FSigningLocation = value; } 
		}
		
		public string SignerName { 
			get { return FSignerName; }
			set  { this.FSignerName = value; } 
		}
		
		public string SpotID { 
			get { return FSpotID; }
			set  { this.FSpotID = value; } 
		}
		
		/// <summary>
		/// Returns the owned spot-location object for in-place editing; Clear resets it and Destroy
		/// frees it.
		/// </summary>
		public TElOfficeXMLSpotLocation SpotLocation { 
			get { return FSpotLocation; }
		}
	}
}
