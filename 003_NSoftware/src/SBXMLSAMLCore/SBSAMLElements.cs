/*
 * Models several SAML assertion parts as objects that read from and write to an XML DOM: subject
 * confirmation data, a base identifier, an audience, and the audience-restriction, one-time-use
 * and proxy-restriction conditions. Each class follows one cycle. LoadFromXML checks the element's
 * local name, calls Clear to reset state, remembers the source element and copies attributes and
 * children into fields. SaveToXML builds a fresh SAML 2.0 element from those fields and leaves out
 * empty values. The restriction classes own lists of audience objects: each Audience child is
 * loaded through its own LoadFromXML and saved as an appended child, and Destroy empties the lists
 * before freeing them and then hands off to the base class.
 */
namespace SBXMLSAMLCore
{
	using System.Runtime.CompilerServices;
	using SBXMLCore;
	using System;
	using SBD = SBDumper;

	/// <summary>
	/// Holds SubjectConfirmationData: five plain attributes plus xsi:type as fields, and any extra
	/// namespaced attributes and child elements in two lists that are written back in load order.
	/// </summary>
	public class TElSAMLSubjectConfirmationDataElement : TElSAMLElement 
	{
		/// <summary>
		/// Raw xsi:type text; LoadFromXML also uses it to decide which child elements are kept.
		/// </summary>
		protected string FType;
		/// <summary>
		/// Child elements wrapped as TElSAMLElement on load, or added by callers; saved in list
		/// order.
		/// </summary>
		protected SBLists.ArrayList FArbitraryElements;
		/// <summary>
		/// Cloned attribute nodes kept from the source element; SaveToXML attaches each one as
		/// stored.
		/// </summary>
		protected SBLists.ArrayList FArbitraryAttributes;
		/// <summary>
		/// EmptyDateTime() marks an absent attribute here and in FNotOnOrAfter, so SaveToXML omits
		/// it.
		/// </summary>
		protected DateTime FNotBefore;
		protected DateTime FNotOnOrAfter;
		protected string FRecipient;
		protected string FInResponseTo;
		protected string FAddress;
		
		/// <summary>
		/// Resets every field to its unset form: both lists go through FreeList, strings are
		/// released and both times become EmptyDateTime(), the value SaveToXML treats as absent.
		/// Shared by Clear and Destroy.
		/// </summary>
		private void Cleanup() 
		{
			__Global.FreeList(FArbitraryElements);
			__Global.FreeList(FArbitraryAttributes);
			SBUtils.__Global.ReleaseString(ref FType);
			SBUtils.__Global.ReleaseString(ref FRecipient);
			SBUtils.__Global.ReleaseString(ref FInResponseTo);
			SBUtils.__Global.ReleaseString(ref FAddress);
			FNotBefore = SBUtils.__Global.EmptyDateTime();
			FNotOnOrAfter = SBUtils.__Global.EmptyDateTime();
		}
		
		/// <summary>
		/// Bounds-checked read: an index below zero, or at Count or above, yields null instead of
		/// an exception; for example, Index 2 with two items returns null.
		/// </summary>
		protected TElXMLCustomElement GetArbitraryElement(int Index)
		{
			TElXMLCustomElement result;
			if (Index < 0 || Index >= FArbitraryElements.Count) {
				result = null;
			}
			else {
				result = FArbitraryElements[Index] as TElXMLCustomElement;
			}
			return result;
		}
		
		/// <summary>
		/// Same bounds rule as GetArbitraryElement, applied to the attribute list.
		/// </summary>
		protected TElXMLDOMAttr GetArbitraryAttribute(int Index)
		{
			TElXMLDOMAttr result;
			if (Index < 0 || Index >= FArbitraryAttributes.Count) {
				result = null;
			}
			else {
				result = FArbitraryAttributes[Index] as TElXMLDOMAttr;
			}
			return result;
		}
		
		protected int GetArbitraryElementCount()
		{
			int result;
			result = FArbitraryElements.Count;
			return result;
		}
		
		protected int GetArbitraryAttributeCount()
		{
			int result;
			result = FArbitraryAttributes.Count;
			return result;
		}

		/// <summary>
		/// Strings start as empty text rather than null, so SaveToXML's CompareOrdinal(..., "")
		/// tests see them as absent and write no attribute.
		/// </summary>
		public TElSAMLSubjectConfirmationDataElement()
		{
			FArbitraryElements = new SBLists.ArrayList();
			FArbitraryAttributes = new SBLists.ArrayList();
			FType = "";
			FRecipient = "";
			FInResponseTo = "";
			FAddress = "";
		}
		
		/// <summary>
		/// Cleanup runs first so list contents are released while the lists still exist. Each list
		/// then goes through FreeAndNil via an object temporary, because a ref argument must match
		/// the parameter type exactly; the cast writes the result back to the field.
		/// </summary>
		public override void Destroy()
		{
			Cleanup();
			object list = FArbitraryElements;
			SBUtils.__Global.FreeAndNil(ref list);
			FArbitraryElements = (SBLists.ArrayList)list;
			list = FArbitraryAttributes;
			SBUtils.__Global.FreeAndNil(ref list);
			FArbitraryAttributes = (SBLists.ArrayList)list;
			base.Destroy();
		}
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		/// <summary>
		/// Throws when Element is null or its local name is not SubjectConfirmationData; the
		/// element's namespace is not checked.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (!(String.CompareOrdinal(Element.LocalName, "SubjectConfirmationData") == 0)) {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// Resets fields and empties both lists, so a second load keeps no values or extras
			// from the first.
			Clear();
			FXMLElement = Element;
			var attrsList = Element.Attributes;
			// xsi:type is looked up by namespace and local name, so any prefix bound to the XML
			// Schema instance namespace matches.
			TElXMLDOMNode node = (TElXMLDOMNode)attrsList.GetNamedItemNS("http://www.w3.org/2001/XMLSchema-instance", "type");
			if (!(node == null)) {
				FType = ((TElXMLDOMAttr)node).Value;
			}
			// The other attributes are looked up by unqualified name, and a value is stored only
			// when the attribute is present, so missing ones keep the cleared defaults.
			node = (TElXMLDOMNode)attrsList.GetNamedItem("NotBefore");
			if (!(node == null)) {
				// XMLStringToDateTime turns the text into a DateTime; how malformed text is
				// handled rests with that helper.
				FNotBefore = SBXMLUtils.__Global.XMLStringToDateTime(((TElXMLDOMAttr)node).Value);
			}
			node = (TElXMLDOMNode)attrsList.GetNamedItem("NotOnOrAfter");
			if (!(node == null)) {
				FNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime(((TElXMLDOMAttr)node).Value);
			}
			node = (TElXMLDOMNode)attrsList.GetNamedItem("Recipient");
			if (!(node == null)) {
				FRecipient = ((TElXMLDOMAttr)node).Value;
			}
			node = (TElXMLDOMNode)attrsList.GetNamedItem("InResponseTo");
			if (!(node == null)) {
				FInResponseTo = ((TElXMLDOMAttr)node).Value;
			}
			node = (TElXMLDOMNode)attrsList.GetNamedItem("Address");
			if (!(node == null)) {
				FAddress = ((TElXMLDOMAttr)node).Value;
			}
			int i;
			// Walks every attribute once: stop becomes Count, so with three attributes i takes 0,
			// 1 and 2, and with none the loop is skipped.
			var stop = attrsList.Count - 1;
			if (!(0 > stop)) {
				i = 0;
				stop++;
				do {
					String s = attrsList.get_ItemDefault(i).NamespaceURI;
					int len;
					// A null namespace counts as length zero, so unqualified attributes fail the
					// first test below.
					if (!((s) == (null))) {
						len = s.Length;
					}
					else {
						len = 0;
					}
					// Only attributes with a non-empty namespace outside the SAML 2.0 assertion
					// namespace, other than xsi:type read above, are kept as extension attributes. Unqualified attributes such as
					// Recipient or Address are read above and never land here, so they are not
					// written twice on save.
					if ((len > 0) && (!(attrsList.get_ItemDefault(i).NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion"))
						&& !((attrsList.get_ItemDefault(i).NamespaceURI == "http://www.w3.org/2001/XMLSchema-instance") && (attrsList.get_ItemDefault(i).LocalName == "type"))) {
						// A deep clone is stored, so the kept attribute is a separate node from
						// the one on the source element.
						node = attrsList.get_ItemDefault(i).CloneNode(true);
						FArbitraryAttributes.Add(node);
					}
					i++;
				}
				while (!(i == stop));
			}
			bool isWebSSO;
			// Key-info mode turns on only when the raw type text matches this prefixed form. The
			// prefix is compared as text, so a value written with another prefix takes the
			// keep-all path.
			isWebSSO = SBStrUtils.__Global.StringEquals(FType, "saml:KeyInfoConfirmationDataType");
			TElXMLCustomElement element;
			// Only element children are considered; text and comment nodes are passed over.
			node = Element.FirstChild;
			while (!((node) == (null))) {
				if ((node is TElXMLDOMElement)) {
					// In key-info mode only KeyInfo children in the XML Signature namespace are
					// kept and all others are dropped; otherwise every child element is kept.
					if ((isWebSSO && node.LocalName == "KeyInfo" && node.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") || !isWebSSO) {
						// The child is wrapped, not parsed: the new element only points at the DOM
						// node through XMLElement, and its own SaveToXML decides what is written.
						element = new TElSAMLElement();
						element.XMLElement = (TElXMLDOMElement)node;
						FArbitraryElements.Add(element);
					}
				}
				node = node.NextSibling;
			}
		}
		
		/// <summary>
		/// Builds a new SAML 2.0 SubjectConfirmationData element. Trace logging before and after
		/// runs only when a dumper exists and its level is not critical.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Document == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectConfirmationDataElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement element;
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "SubjectConfirmationData");
			// Each optional attribute is written only when set: strings when not empty text, dates
			// when not EmptyDateTime(). An unset Recipient therefore produces no Recipient
			// attribute at all.
			if (String.CompareOrdinal(FType, "") != 0) {
				result.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "type", FType);
			}
			if (FNotBefore != SBUtils.__Global.EmptyDateTime()) {
				((TElXMLDOMElement)result).SetAttribute("NotBefore", __Global.DateTimeToString(FNotBefore));
			}
			if (FNotOnOrAfter != SBUtils.__Global.EmptyDateTime()) {
				((TElXMLDOMElement)result).SetAttribute("NotOnOrAfter", __Global.DateTimeToString(FNotOnOrAfter));
			}
			if (String.CompareOrdinal(FRecipient, "") != 0) {
				((TElXMLDOMElement)result).SetAttribute("Recipient", FRecipient);
			}
			if (String.CompareOrdinal(FInResponseTo, "") != 0) {
				((TElXMLDOMElement)result).SetAttribute("InResponseTo", FInResponseTo);
			}
			if (String.CompareOrdinal(FAddress, "") != 0) {
				((TElXMLDOMElement)result).SetAttribute("Address", FAddress);
			}
			int j;
			// Extension attributes are attached in list order, then extension children are saved
			// and appended in list order. Both loops run Count times and are skipped when the list
			// is empty.
			var stop = FArbitraryAttributes.Count - 1;
			if (!(0 > stop)) {
				j = 0;
				stop++;
				do {
					((TElXMLDOMElement)result).SetAttributeNode(FArbitraryAttributes[(j)] as TElXMLDOMAttr);
					j++;
				}
				while (!(j == stop));
			}
			stop = FArbitraryElements.Count - 1;
			if (!(0 > stop)) {
				j = 0;
				stop++;
				do {
					// Each entry is cast back to TElXMLCustomElement and serializes itself into
					// the same document with the same formatter.
					element = (FArbitraryElements[(j)] as TElXMLCustomElement).SaveToXML(Document, Formatter);
					((TElXMLDOMNode)result).AppendChild(element);
					j++;
				}
				while (!(j == stop));
			}
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(result == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSubjectConfirmationDataElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// Appends the element and returns its new index, which can be passed to the indexer or to
		/// RemoveArbitraryElement.
		/// </summary>
		public int AddArbitraryElement(TElXMLCustomElement Elem)
		{
			int result;
			result = FArbitraryElements.Add(Elem);
			return result;
		}
		
		public int AddArbitraryAttribute(TElXMLDOMAttr Attr)
		{
			int result;
			result = FArbitraryAttributes.Add(Attr);
			return result;
		}
		
		/// <summary>
		/// Out-of-range indexes are ignored without error; a valid entry is taken out of the list.
		/// </summary>
		public void RemoveArbitraryElement(int Index)
		{
			if (Index >= 0 && Index < FArbitraryElements.Count) {
				FArbitraryElements.RemoveAt(Index);
			}
		}
		
		public void RemoveArbitraryAttribute(int Index)
		{
			if (Index >= 0 && Index < FArbitraryAttributes.Count) {
				FArbitraryAttributes.RemoveAt(Index);
			}
		}
		
		/// <summary>
		/// Maps to xsi:type on save. LoadFromXML clears it and rereads it from the source before
		/// filtering children, so setting it beforehand has no effect on that filtering.
		/// </summary>
		public string AType 
		{ 
			get { return FType; }
			set { FType = value; }
		}
		
		public DateTime NotBefore 
		{ 
			get { return FNotBefore; }
			set { FNotBefore = value; }
		}
		
		public DateTime NotOnOrAfter 
		{ 
			get { return FNotOnOrAfter; }
			set { FNotOnOrAfter = value; }
		}
		
		public string Recipient 
		{ 
			get { return FRecipient; }
			set { FRecipient = value; }
		}
		
		public string InResponseTo 
		{ 
			get { return FInResponseTo; }
			set { FInResponseTo = value; }
		}
		
		public string Address 
		{ 
			get { return FAddress; }
			set { FAddress = value; }
		}
		
		/// <summary>
		/// Provides access to an arbitrary element from the subject confirmation data.
		/// <para>Returns the element at the given position, or null when the index is out of range.
		/// Use AddArbitraryElement and RemoveArbitraryElement to change the list.</para></summary>
		[System.Runtime.CompilerServices.IndexerName("ArbitraryElements")]
		
		public TElXMLCustomElement this[int Index] 
		{ 
			get 
			{
				return GetArbitraryElement(Index);
			}
		}

		/// <summary>
		/// Returns the extension attribute at Index, or null when Index is out of range.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElXMLDOMAttr get_ArbitraryAttributes(int Index) 
		{
			return GetArbitraryAttribute(Index);
			}
		
		/// <summary>
		/// Number of kept child elements; valid indexer positions run from zero to this value minus
		/// one.
		/// </summary>
		public int ArbitraryElementCount 
		{ 
			get 
			{
				return GetArbitraryElementCount();
			}
		}
		
		public int ArbitraryAttributeCount 
		{ 
			get 
			{
				return GetArbitraryAttributeCount();
			}
		}
	}

	/// <summary>
	/// Holds a BaseID's two qualifier attributes; everything else is left to the base class.
	/// </summary>
	public class TElSAMLBaseIDElement : TElSAMLID 
	{
		protected string FNameQualifier;
		protected string FSPNameQualifier;

		private void Cleanup() 
		{
			SBUtils.__Global.ReleaseString(ref FNameQualifier);
			SBUtils.__Global.ReleaseString(ref FSPNameQualifier);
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
		/// Two IDs match only when Other is also a TElSAMLBaseIDElement and both qualifiers are
		/// equal under ordinal, case-sensitive comparison; any other subclass gives false. Two null
		/// qualifiers count as equal, while null and empty text do not.
		/// </summary>
		public override	bool CompareTo(TElSAMLID Other) 
		{
			TElSAMLBaseIDElement otherIdElem;
			bool result = false;
			if (!(Other is TElSAMLBaseIDElement)) {
				return result;
			}
			otherIdElem = (TElSAMLBaseIDElement)Other;
			result = (String.CompareOrdinal(FNameQualifier, otherIdElem.FNameQualifier) == 0) 
				&& (String.CompareOrdinal(FSPNameQualifier, otherIdElem.FSPNameQualifier) == 0);
			return result;
		}
		
		/// <summary>
		/// Accepts only an element whose local name is BaseID, then reads each qualifier if
		/// present; absent ones stay as Cleanup left them.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBD.__Global.Dumper != null) && (!SBD.__Global.Dumper.Level.Equals(SBD.TSBDumperDetailLevel.ddlCritical)) && !(Element == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLBaseIDElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (!(String.CompareOrdinal(Element.LocalName, "BaseID") == 0)) {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			// Clear runs before reading, so qualifiers from an earlier load do not survive when
			// the new element lacks them.
			Clear();
			FXMLElement = Element;
			var elemAttrs = Element.Attributes;
			TElXMLDOMNode element;
			element = (TElXMLDOMNode)elemAttrs.GetNamedItem("NameQualifier");
			if (!((element) == (null))) {
				FNameQualifier = ((TElXMLDOMAttr)element).Value;
			}
			element = (TElXMLDOMNode)elemAttrs.GetNamedItem("SPNameQualifier");
			if (!((element) == (null))) {
				FSPNameQualifier = ((TElXMLDOMAttr)element).Value;
			}
		}
		
		/// <summary>
		/// Emits a SAML 2.0 BaseID carrying only the qualifiers whose value is not empty text; it
		/// adds no children.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Document == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLBaseIDElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "BaseID");
			if (String.CompareOrdinal(FNameQualifier, "") != 0) {
				((TElXMLDOMElement)result).SetAttribute("NameQualifier", FNameQualifier);
			}
			if (String.CompareOrdinal(FSPNameQualifier, "") != 0) {
				((TElXMLDOMElement)result).SetAttribute("SPNameQualifier", FSPNameQualifier);
			}
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(result == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLBaseIDElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		public string NameQualifier 
		{ 
			get { return FNameQualifier; }
			set { FNameQualifier = value; }
		}
		
		public string SPNameQualifier 
		{ 
			get { return FSPNameQualifier; }
			set { FSPNameQualifier = value; }
		}
	}

	public class TElSAMLConditionAbstractType : TElSAMLElement 
	{
	}

	/// <summary>
	/// Holds one audience value as the element's text content.
	/// </summary>
	public class TElSAMLAudienceElement : TElSAMLElement 
	{
		protected string FValue;
		
		private void Cleanup() 
		{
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
			if ((SBD.__Global.Dumper != null) && (!SBD.__Global.Dumper.Level.Equals(SBD.TSBDumperDetailLevel.ddlCritical)) && !(Element == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAudienceElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "Audience") {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
			// The value is taken from the element's text content and stored without trimming or
			// other checks.
			FValue = Element.TextContent;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Document == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAudienceElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			// The text is written back as stored; nothing checks that it is non-empty or has any
			// particular form.
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Audience");
			((TElXMLDOMElement)result).TextContent = FValue;
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(result == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAudienceElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		public string Value 
		{ 
			get { return FValue; }
			set { FValue = value; }
		}
	}

	/// <summary>
	/// Holds an AudienceRestriction condition as an owned list of audience objects.
	/// </summary>
	public class TElSAMLAudienceRestrictionElement : TElSAMLConditionAbstractType 
	{
		protected SBLists.ArrayList FAudienceList;
		
		/// <summary>
		/// Frees each audience object and then empties the list, so references to audiences taken
		/// from the indexer must not be used after Clear, Destroy or a reload.
		/// </summary>
		private void Cleanup() 
		{
			TElSAMLAudienceElement audienceElement;
			int i;
			var stop = FAudienceList.Count - 1;
			if (!(0 > stop)) {
				i = 0;
				stop++;
				do {
					audienceElement = FAudienceList[(i)] as TElSAMLAudienceElement;
					object toFree = audienceElement;
					SBUtils.__Global.FreeAndNil(ref toFree);
					i++;
				}
				while (!(i == stop));
			}
			FAudienceList.Clear();
		}
		
		protected TElSAMLAudienceElement GetAudience(int Index)
		{
			TElSAMLAudienceElement result;
			if (Index < 0 || Index >= FAudienceList.Count) {
				result = null;
			}
			else {
				result = FAudienceList[Index] as TElSAMLAudienceElement;
			}
			return result;
		}
		
		protected int GetAudienceCount()
		{
			int result;
			result = FAudienceList.Count;
			return result;
		}

		public TElSAMLAudienceRestrictionElement()
		{
			FAudienceList = new SBLists.ArrayList();
		}
		
		public override void Destroy() 
		{
			Cleanup();
			object list = FAudienceList;
			SBUtils.__Global.FreeAndNil(ref list);
			FAudienceList = (SBLists.ArrayList)list;
			base.Destroy();
		}
		
		public override void Clear() 
		{
			Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// The name AudienceRestrictionCondition is accepted too, yet SaveToXML always writes
			// the SAML 2.0 AudienceRestriction name, so such input comes back under the 2.0 name.
			if ((Element.LocalName != "AudienceRestriction") && (Element.LocalName != "AudienceRestrictionCondition")) {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
			TElXMLCustomElement element;
			TElXMLDOMNode node = Element.FirstChild;
			// Every element child must be an Audience in the SAML 2.0 or 1.0 assertion namespace;
			// any other element stops the load with an error, and the audiences read so far stay
			// in the list. Non-element nodes are skipped.
			while (!((node) == (null))) {
				if ((node is TElXMLDOMElement)) {
					if ((node.LocalName == "Audience" && (node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion" || node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion"))) {
						element = new TElSAMLAudienceElement();
					}
					else {
						throw new EElSAMLError(725009, "Invalid XML element.");
					}
					// Each child is parsed by the audience's own LoadFromXML before it is added,
					// so an error there leaves that child out and propagates out of this load.
					element.LoadFromXML(((TElXMLDOMElement)node));
					FAudienceList.Add(element);
				}
				node = node.NextSibling;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Document == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAudienceRestrictionElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement element;
			int i;
			// Writes each audience in list order as a child; an empty list yields an element with
			// no children.
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AudienceRestriction");
			var stop = FAudienceList.Count - 1;
			if (!(0 > stop)) {
				i = 0;
				stop++;
				do {
					element = (FAudienceList[(i)] as TElSAMLAudienceElement).SaveToXML(Document, Formatter);
					((TElXMLDOMNode)result).AppendChild(element);
					i++;
				}
				while (!(i == stop));
			}
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(result == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAudienceRestrictionElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		/// <summary>
		/// Adds an audience with no value and returns its index; Value can then be set through the
		/// indexer before saving.
		/// </summary>
		public int AddAudience() 
		{
			int result;
			result = FAudienceList.Add(new TElSAMLAudienceElement());
			return result;
		}
		
		/// <summary>
		/// Out-of-range indexes are ignored; a valid entry is taken out of the list.
		/// </summary>
		public void RemoveAudience(int Index)
		{
			if (Index >= 0 && Index < FAudienceList.Count) {
				FAudienceList.RemoveAt(Index);
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("AudienceList")]
		public TElSAMLAudienceElement this[int Index] 
		{ 
			get 
			{
				return GetAudience(Index);
			}
		}

		
		public int AudienceCount 
		{ 
			get 
			{
				return GetAudienceCount();
			}
		}
	}

	/// <summary>
	/// Represents the OneTimeUse condition, which carries no data: load only checks the name, and
	/// save emits an empty SAML 2.0 element.
	/// </summary>
	public class TElSAMLOneTimeUseElement : TElSAMLConditionAbstractType 
	{
		
		public override void LoadFromXML(TElXMLDOMElement Element) 
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Element == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLOneTimeUseElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "OneTimeUse") {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Document == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLOneTimeUseElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "OneTimeUse");
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(result == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLOneTimeUseElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
	}

	/// <summary>
	/// Holds a ProxyRestriction condition: an optional Count and an owned list of audiences.
	/// </summary>
	public class TElSAMLProxyRestrictionElement : TElSAMLConditionAbstractType 
	{
		/// <summary>
		/// -1 stands for an absent Count attribute; the constructor and Cleanup set it.
		/// </summary>
		protected int FCount;
		protected SBLists.ArrayList FAudienceList;
		
		private void Cleanup() 
		{
			TElSAMLAudienceElement audienceElement;
			int i;
			var stop = FAudienceList.Count - 1;
			if (!(0 > stop)) {
				i = 0;
				stop++;
				do {
					audienceElement = FAudienceList[(i)] as TElSAMLAudienceElement;
					object toFree = audienceElement;
					SBUtils.__Global.FreeAndNil(ref toFree);
					i++;
				}
				while (!(i == stop));
			}
			FAudienceList.Clear();
			// Resets Count to the absent marker, so a reload without the attribute does not keep
			// an old value.
			FCount = -1;
		}
		
		protected TElSAMLAudienceElement GetAudience(int Index)
		{
			TElSAMLAudienceElement result;
			if (Index < 0 || Index >= FAudienceList.Count) {
				result = null;
			}
			else {
				result = FAudienceList[Index] as TElSAMLAudienceElement;
			}
			return result;
		}
		
		protected int GetAudienceCount()
		{
			int result;
			result = FAudienceList.Count;
			return result;
		}

		public TElSAMLProxyRestrictionElement()
		{
			FAudienceList = new SBLists.ArrayList();
			FCount = -1;
		}
		
		public override void Destroy() 
		{
			Cleanup();
			object list = FAudienceList;
			SBUtils.__Global.FreeAndNil(ref list);
			FAudienceList = (SBLists.ArrayList)list;
			base.Destroy();
		}
		
		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Element == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLProxyRestrictionElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "ProxyRestriction") {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
			var elemAttrs = Element.Attributes;
			TElXMLDOMNode element = (TElXMLDOMNode)elemAttrs.GetNamedItem("Count");
			if (!((element) == (null))) {
				var strVal = ((TElXMLDOMAttr)(element)).Value;
				// StrToInt converts the text, and a negative result is rejected: Count="2" stores
				// 2, while Count="-1" throws.
				FCount = SBStrUtils.__Global.StrToInt(strVal);
				if (FCount < 0) {
					throw new EElSAMLError(725009, "Invalid XML element.");
				}
			}
			element = Element.FirstChild;
			while (!((element) == (null))) {
				if ((element is TElXMLDOMElement)) {
					TElSAMLAudienceElement customElement;
					// Unlike AudienceRestrictionElement, this accepts Audience children only in
					// the SAML 2.0 namespace; a SAML 1.0 one raises an error.
					if ((String.CompareOrdinal(element.LocalName, "Audience") == 0
						&& (String.CompareOrdinal(element.NamespaceURI, "urn:oasis:names:tc:SAML:2.0:assertion") == 0)
					)) {
						customElement = new TElSAMLAudienceElement();
					}
					else {
						throw new EElSAMLError(725009, "Invalid XML element.");
					}
					customElement.LoadFromXML(((TElXMLDOMElement)element));
					FAudienceList.Add(customElement);
				}
				element = element.NextSibling;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(Document == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLProxyRestrictionElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			TElXMLDOMElement element;
			int i;
			TElXMLDOMElement result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "ProxyRestriction");
			// Count is written only when zero or more: a stored 2 becomes Count="2", zero becomes
			// Count="0", and the -1 marker omits the attribute.
			if (FCount >= 0) {
			    ((TElXMLDOMElement)result).SetAttribute("Count", SBStrUtils.__Global.IntToStr(FCount));
			}
			var stop = FAudienceList.Count - 1;
			if (!(0 > stop)) {
				i = 0;
				stop++;
				do {
					element = (FAudienceList[(i)] as TElSAMLAudienceElement).SaveToXML(Document, Formatter);
					((TElXMLDOMNode)result).AppendChild(element);
					i++;
				}
				while (!(i == stop));
			}
			if ((SBD.__Global.Dumper != null) && (!(SBD.__Global.Dumper.Level == SBD.TSBDumperDetailLevel.ddlCritical)) && !(result == null)) {
				SBD.__Global.Dumper.WriteString(SBD.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLProxyRestrictionElement", "SaveToXML", "Result: " + result.InnerXML);
			}
			return result;
		}
		
		public int AddAudience() 
		{
			int result;
			result = FAudienceList.Add(new TElSAMLAudienceElement());
			return result;
		}
		
		public void RemoveAudience(int Index) 
		{
			if (Index >= 0 && Index < FAudienceList.Count) {
				FAudienceList.RemoveAt(Index);
			}
		}
		
		/// <summary>
		/// A negative value set here is not checked on assignment; SaveToXML then leaves the
		/// attribute out.
		/// </summary>
		public int Count 
		{ 
			get { return FCount; }
			set { FCount = value; }
		}
		
		[System.Runtime.CompilerServices.IndexerName("AudienceList")]
		public TElSAMLAudienceElement this[int Index] 
		{ 
			get 
			{
				return GetAudience(Index);
			}
		}

		
		/// <summary>
		/// Number of audiences; indexer positions run from zero to this value minus one, and other
		/// positions return null.
		/// </summary>
		public int AudienceCount 
		{ 
			get 
			{
				return GetAudienceCount();
			}
		}
	}
}
