/*
 * Models the trust-service-provider part of a trusted list as a tree of TElTSLNode subclasses,
 * each read from and written to XML DOM elements. Every class follows the same cycle: the
 * constructor fixes the XML element name, Assign copies from a node of the same class, Clear and
 * IsEmpty reset and test content, LoadFromXML reads child elements, and SaveToXML lets the base
 * create the element before appending children through the formatter. The extension and
 * supply-point lists own the objects they hold and free them on Delete, Clear and Destroy. Before
 * saving a child, a parent copies its own FTSLVersion into it so the child picks the same
 * namespace. Each class has a singleton MetaClass that builds new instances, optionally with a
 * given element name.
 */
using System;
using System.Runtime.CompilerServices;

using SBLists;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
namespace SBTrustedListCore
{
	public partial class TElTSLURIList : TElTSLNode
	{
		/// <summary>
		/// Plain strings, one per URI child element; nothing here needs freeing beyond the list
		/// itself.
		/// </summary>
		protected internal SBStringList.TElStringList FURIs;
		
		protected internal int GetCount()
		{
			int Result = FURIs.Count;
			
			return Result;
		}
		
		protected internal string GetURI(int Index)
		{
			string Result = default(string);
			// Valid range is 0..Count-1; with three URIs, Index 3 or -1 raises EElTSLError.
			if ((Index >= 0) && (Index < Count))
			{
				Result = FURIs[Index];
			}
			else
			{
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		public TElTSLURIList() : this("")
		{
		}
		
		public TElTSLURIList(string AXMLName) : base(AXMLName)
		{
			FURIs = new SBStringList.TElStringList();
		}
		
		public override void Destroy()
		{
			// The list is emptied before FreeAndNil releases it and leaves the field null, and the
			// base class is destroyed last.
			FURIs.Clear();
			object obj1 = FURIs;
			SBUtils.__Global.FreeAndNil(ref obj1);
			FURIs = (SBStringList.TElStringList)obj1;
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			// The type check runs before base.Assign, so a source of the wrong class leaves this
			// node unchanged.
			if (!(Source is TElTSLURIList))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			// Existing URIs are dropped first so the result is an exact copy of the source list,
			// not a merge.
			FURIs.Clear();
			FURIs.Assign((Source as TElTSLURIList).FURIs);
		}
		
		public override void  Clear()
		{
			base.Clear();
			FURIs.Clear();
		}
		
		public override bool IsEmpty()
		{
			bool Result = FURIs.Count == 0;
			
			return Result;
		}
		
		public int Add(string URI)
		{
			int Result;
			Result = FURIs.Add(URI);
			
			return Result;
		}

		public void  Insert(int Index, string URI)
		{
			// Index goes straight to the string list without the range check that Delete and
			// GetURI apply.
			FURIs.Insert(Index, URI);
		}

		public void  Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				FURIs.RemoveAt(Index);
			}
			else
			{
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
		}

		public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			// Only direct children are scanned, and new URIs are appended after any already held.
			base.LoadFromXML(Element, ATSLVersion);
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				// NodeType 1 selects element nodes; text, whitespace and comments between URIs are
				// skipped, and the element's namespace is not compared.
				if ((Node.NodeType == 1) && (Node.LocalName == "URI"))
				{
					FURIs.Add(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Node as TElXMLDOMElement)));
				}
				
				Node = Node.NextSibling;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			// The namespace comes from the version stored on this node, which a parent sets before
			// calling this method.
			string NamespaceURI = __Global.GetTSLNamespaceURI(FTSLVersion);
			TElXMLDOMElement Elem;
			int i = 0;
			int stop = FURIs.Count - 1;
			// With an empty list, stop is -1, so the guard skips the do-while and only the bare
			// element from the base is returned.
			if (i <= stop)
			{
				do 
				{
					Elem = Document.CreateElementNS(NamespaceURI, "URI");
					// URIs are written in list order, one URI element each, with the text
					// converted to the XML string form.
					TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, Elem, SBXMLUtils.__Global.StringToXMLString(FURIs[i]), 0);
					i++;
				}
				while (i != stop + 1);
			}
			
			return Result;
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// The indexer is read-only; changes go through Add, Insert and Delete.
		/// </summary>
		[IndexerName("URIs")]
		public string this[int Index]
		{
			get
			{
				return GetURI(Index);
			}
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			// Returns the shared singleton so callers can create more nodes of this exact class.
			return TElTSLURIList.MetaClass.Instance;
		}

		public new class MetaClass : TElTSLNode.MetaClass
		{
			/// <summary>
			/// Built once in the static constructor and returned by GetMetaClass for every
			/// instance.
			/// </summary>
			public new static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLURIList);
			}
			
			public object @new()
			{
				return new TElTSLURIList();
			}
			
			public override object @new(string AXMLName)
			{
				return new TElTSLURIList(AXMLName);
			}
		}
	}
	
	public partial class TElTSLExtensionList : TElTSLNode
	{
		/// <summary>
		/// Holds TElTSLExtension objects that this list owns; Delete, Clear and Destroy free them.
		/// </summary>
		protected internal SBLists.ArrayList FExtensions;
		
		protected internal void  ClearExtensions()
		{
			int i = 0;
			int stop = FExtensions.Count - 1;
			if (i <= stop)
			{
				do 
				{
					(FExtensions[i] as TElTSLExtension).Free();
					// The slot is nulled after Free so no freed object stays reachable until the
					// list is cleared.
					FExtensions[i] = null;
					i++;
				}
				while (i != stop + 1);
			}
			
			FExtensions.Clear();
		}
		
		protected internal int GetCount()
		{
			int Result = FExtensions.Count;
			
			return Result;
		}
		
		protected internal TElTSLExtension GetExtension(int Index)
		{
			TElTSLExtension Result = default(TElTSLExtension);
			if ((Index >= 0) && (Index < Count))
			{
				Result = FExtensions[Index] as TElTSLExtension;
			}
			else
			{
				// Same bounds rule as the URI list: only 0..Count-1 is accepted.
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		public TElTSLExtensionList() : this("")
		{
		}
		
		public TElTSLExtensionList(string AXMLName) : base(AXMLName)
		{
			FExtensions = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			// The extensions are freed before the list holding them, otherwise they could no
			// longer be reached.
			ClearExtensions();
			object obj1 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref obj1);
			FExtensions = (SBLists.ArrayList)obj1;
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLExtensionList))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			// Old extensions are freed before copying so none are left behind or shared.
			ClearExtensions();
			TElTSLExtensionList SourceList = Source as TElTSLExtensionList;
			TElTSLExtension NewExt;
			int i = 0;
			int stop = SourceList.Count - 1;
			if (i <= stop)
			{
				do 
				{
					// Each source extension is deep-copied into a new object, so the two lists
					// never share extensions; the new ones carry the default name "Extension".
					NewExt = new TElTSLExtension();
					NewExt.Assign(SourceList[i]);
					FExtensions.Add(NewExt);
					i++;
				}
				while (i != stop + 1);
			}
		}
		
		public override void  Clear()
		{
			base.Clear();
			ClearExtensions();
		}
		
		public override bool IsEmpty()
		{
			bool Result = FExtensions.Count == 0;
			
			return Result;
		}
		
		public int Add()
		{
			int Result;
			// Adds an empty extension with the default "Extension" name and returns its index,
			// through which the caller fills it in.
			Result = FExtensions.Add(new TElTSLExtension());
			
			return Result;
		}
		
		public int Add(TElTSLExtension AExtension)
		{
			int Result;
			if (AExtension == null)
			{
				// A null argument is rejected with -1 and the list is left unchanged.
				Result = -1;
				return Result;
			}
			// The element name is forced to "Extension" so the object saves under that name
			// whatever name it was created with; the list then owns it.
			AExtension.FXMLName = "Extension";
			Result = FExtensions.Add(AExtension);
			
			return Result;
		}

		public void  Insert(int Index, TElTSLExtension AExtension)
		{
			// Unlike Add, this neither checks the index nor changes the extension's element name.
			FExtensions.Insert(Index, AExtension);
		}
		
		public void  Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				(FExtensions[Index] as TElTSLExtension).Free();
				FExtensions.RemoveAt(Index);
			}
			else
			{
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
		}

		public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				// Element nodes named "Extension" are taken; other children are skipped and loaded
				// extensions are appended to existing ones.
				if ((Node.NodeType == 1) && (Node.LocalName == "Extension"))
				{
					TElTSLExtension Ext = new TElTSLExtension();
					try 
					{
						Ext.LoadFromXML((Node as TElXMLDOMElement), ATSLVersion);
						FExtensions.Add(Ext);
					}
					catch (Exception )
					{
						// A failed load frees only the extension being read and rethrows;
						// extensions loaded before it stay in the list.
						object obj1 = Ext;
						SBUtils.__Global.FreeAndNil(ref obj1);
						Ext = (TElTSLExtension)obj1;
						throw;
					}
				}
				
				Node = Node.NextSibling;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			int i = 0;
			int stop = FExtensions.Count - 1;
			if (i <= stop)
			{
				do 
				{
					TElTSLExtension Ext = FExtensions[i] as TElTSLExtension;
					// Copying the version first makes each extension use this list's namespace
					// when the formatter writes it.
					Ext.FTSLVersion = FTSLVersion;
					TElXMLCustomFormatter.AppendElement(Formatter, Result, Ext, Document);
					i++;
				}
				while (i != stop + 1);
			}
			
			return Result;
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		[IndexerName("Extensions")]
		public TElTSLExtension this[int Index]
		{
			get
			{
				// Returns the stored object itself, so changes to it change what this list saves.
				return GetExtension(Index);
			}
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLExtensionList.MetaClass.Instance;
		}

		public new class MetaClass : TElTSLNode.MetaClass
		{
			public new static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLExtensionList);
			}
			
			public object @new()
			{
				return new TElTSLExtensionList();
			}
			
			public override object @new(string AXMLName)
			{
				return new TElTSLExtensionList(AXMLName);
			}
		}
	}
	
	public partial class TElTSLExtension : TElTSLAnyType
	{
		/// <summary>
		/// True marks the extension as critical; it is stored as the Critical attribute.
		/// </summary>
		protected internal bool FCritical;
		
		public TElTSLExtension() : this("Extension")
		{
		}
		
		public TElTSLExtension(string AXMLName) : base(AXMLName)
		{
			// Extensions start non-critical, matching what Clear restores.
			FCritical = false;
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLExtension))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			// After base.Assign has copied the XML content, only the flag is left to copy.
			FCritical = (Source as TElTSLExtension).FCritical;
		}
		
		public override void  Clear()
		{
			base.Clear();
			FCritical = false;
		}
		
		public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			// Lowercasing makes the test case-insensitive: "TRUE" or "1" give true, and any other
			// value gives false.
			string s = SBStrUtils.__Global.StringToLowerInvariant(Element["Critical"]);
			FCritical = (s == "true") || (s == "1");
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			string s;
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (FCritical)
			{
				s = "true";
			}
			else
			{
				s = "false";
			}
			
			// The attribute is always written, as "true" or "false", after the base content has
			// been added.
			Result["Critical"] = s;
			
			return Result;
		}

		public bool Critical
		{
			get
			{
				return FCritical;
			}
			
			set
			{
				FCritical = value;
			}
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLExtension.MetaClass.Instance;
		}

		public new class MetaClass : TElTSLAnyType.MetaClass
		{
			public new static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLExtension);
			}
			
			public new object @new()
			{
				return new TElTSLExtension();
			}
			
			public override object @new(string AXMLName)
			{
				return new TElTSLExtension(AXMLName);
			}
		}
	}
	
	public partial class TElTSLAnyType : TElTSLNode
	{
		/// <summary>
		/// A holder element in a private document; its children are the stored XML content, and the
		/// holder itself is never saved.
		/// </summary>
		protected internal TElXMLDOMElement FXMLValue;
		/// <summary>
		/// Owns the cloned nodes so the content stays valid when the document it came from is gone.
		/// </summary>
		protected internal TElXMLDOMDocument FXMLDocument;
		
		protected internal void  ClearXMLValue()
		{
			// Removes children from the front one by one until none remain; the holder element
			// itself is kept.
			while (FXMLValue.FirstChild != null)
			{
				FXMLValue.RemoveChild(FXMLValue.FirstChild);
			}
		}
		
		public TElTSLAnyType() : this("")
		{
		}
		
		public TElTSLAnyType(string AXMLName) : base(AXMLName)
		{
			FXMLDocument = new TElXMLDOMDocument();
			// The holder is created once here and reused; Clear and Assign only empty it.
			FXMLValue = FXMLDocument.CreateElement("dummy");
		}
		
		public override void Destroy()
		{
			// The holder element is freed before the document that created it.
			object obj1 = FXMLValue;
			SBUtils.__Global.FreeAndNil(ref obj1);
			FXMLValue = (TElXMLDOMElement)obj1;
			object obj2 = FXMLDocument;
			SBUtils.__Global.FreeAndNil(ref obj2);
			FXMLDocument = (TElXMLDOMDocument)obj2;
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLAnyType))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			ClearXMLValue();
			TElXMLDOMNode Node = (Source as TElTSLAnyType).FXMLValue.FirstChild;
			while (Node != null)
			{
				// Deep clones go into this node's own document, so the two nodes never share DOM
				// nodes.
				FXMLValue.AppendChild(Node.CloneNode(true, FXMLDocument));
				Node = Node.NextSibling;
			}
		}
		
		public override void  Clear()
		{
			base.Clear();
			ClearXMLValue();
		}
		
		public override bool IsEmpty()
		{
			// True only when the holder has no child nodes at all; a single whitespace text node
			// counts as content.
			bool Result = !(FXMLValue.FirstChild != null);
			
			return Result;
		}

		public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			// All child nodes are copied, text and comments included, and appended after any
			// content already held.
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				FXMLValue.AppendChild(Node.CloneNode(true, FXMLDocument));
				Node = Node.NextSibling;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLDOMNode Node = FXMLValue.FirstChild;
			while (Node != null)
			{
				// Nodes are cloned into the target document, so the stored content stays intact
				// and can be saved again.
				Result.AppendChild(Node.CloneNode(true, Result.OwnerDocument));
				Node = Node.NextSibling;
			}
			
			return Result;
		}

		public TElXMLDOMElement XMLValue
		{
			get
			{
				// Returns the live holder; children added or removed through it change what
				// SaveToXML writes.
				return FXMLValue;
			}
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLAnyType.MetaClass.Instance;
		}

		public new class MetaClass : TElTSLNode.MetaClass
		{
			public new static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLAnyType);
			}
			
			public object @new()
			{
				return new TElTSLAnyType();
			}
			
			public override object @new(string AXMLName)
			{
				return new TElTSLAnyType(AXMLName);
			}
		}
	}
	
	public partial class TElTSLTSPInformation : TElTSLNode
	{
		/// <summary>
		/// Each of the five child nodes is created in the constructor, owned by this object and
		/// freed in Destroy.
		/// </summary>
		protected internal TElTSLInternationalNames FTSPName;
		protected internal TElTSLInternationalNames FTSPTradeName;
		protected internal TElTSLAddress FTSPAddress;
		protected internal TElTSLMultiLangURIList FTSPInformationURI;
		protected internal TElTSLExtensionList FTSPInformationExtensions;
		
		public TElTSLTSPInformation() : this("TSPInformation")
		{
		}
		
		public TElTSLTSPInformation(string AXMLName) : base(AXMLName)
		{
			// The names given here become the element names used when saving.
			FTSPName = new TElTSLInternationalNames("TSPName");
			FTSPTradeName = new TElTSLInternationalNames("TSPTradeName");
			FTSPAddress = new TElTSLAddress("TSPAddress");
			FTSPInformationURI = new TElTSLMultiLangURIList("TSPInformationURI");
			FTSPInformationExtensions = new TElTSLExtensionList("TSPInformationExtensions");
		}
		
		public override void Destroy()
		{
			object obj1 = FTSPName;
			SBUtils.__Global.FreeAndNil(ref obj1);
			FTSPName = (TElTSLInternationalNames)obj1;
			object obj2 = FTSPTradeName;
			SBUtils.__Global.FreeAndNil(ref obj2);
			FTSPTradeName = (TElTSLInternationalNames)obj2;
			object obj3 = FTSPAddress;
			SBUtils.__Global.FreeAndNil(ref obj3);
			FTSPAddress = (TElTSLAddress)obj3;
			object obj4 = FTSPInformationURI;
			SBUtils.__Global.FreeAndNil(ref obj4);
			FTSPInformationURI = (TElTSLMultiLangURIList)obj4;
			object obj5 = FTSPInformationExtensions;
			SBUtils.__Global.FreeAndNil(ref obj5);
			FTSPInformationExtensions = (TElTSLExtensionList)obj5;
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLTSPInformation))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			TElTSLTSPInformation Source1 = Source as TElTSLTSPInformation;
			// Each child copies its own content, so the children are never replaced and references
			// obtained from the properties stay valid.
			FTSPName.Assign(Source1.FTSPName);
			FTSPTradeName.Assign(Source1.FTSPTradeName);
			FTSPAddress.Assign(Source1.FTSPAddress);
			FTSPInformationURI.Assign(Source1.FTSPInformationURI);
			FTSPInformationExtensions.Assign(Source1.FTSPInformationExtensions);
		}
		
		public override void  Clear()
		{
			base.Clear();
			FTSPName.Clear();
			FTSPTradeName.Clear();
			FTSPAddress.Clear();
			FTSPInformationURI.Clear();
			FTSPInformationExtensions.Clear();
		}
		
		public override bool IsEmpty()
		{
			// Content in any one of the five children makes the whole record non-empty.
			bool Result = FTSPName.IsEmpty() && FTSPTradeName.IsEmpty() && FTSPAddress.IsEmpty() && FTSPInformationURI.IsEmpty() && FTSPInformationExtensions.IsEmpty();
			
			return Result;
		}

		public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			TElXMLDOMElement Elem;
			// Children are looked up in the namespace of the version passed in, not the one stored
			// on this node.
			string NamespaceURI = __Global.GetTSLNamespaceURI(ATSLVersion);
			Elem = SBXMLUtils.__Global.FindChildElement(Element, "TSPName", NamespaceURI);
			// A missing child element leaves that part unchanged, so values already held stay in
			// place.
			if (Elem != null)
			{
				FTSPName.LoadFromXML(Elem, ATSLVersion);
			}
			
			Elem = SBXMLUtils.__Global.FindChildElement(Element, "TSPTradeName", NamespaceURI);
			if (Elem != null)
			{
				FTSPTradeName.LoadFromXML(Elem, ATSLVersion);
			}
			
			Elem = SBXMLUtils.__Global.FindChildElement(Element, "TSPAddress", NamespaceURI);
			if (Elem != null)
			{
				FTSPAddress.LoadFromXML(Elem, ATSLVersion);
			}
			
			Elem = SBXMLUtils.__Global.FindChildElement(Element, "TSPInformationURI", NamespaceURI);
			if (Elem != null)
			{
				FTSPInformationURI.LoadFromXML(Elem, ATSLVersion);
			}
			
			Elem = SBXMLUtils.__Global.FindChildElement(Element, "TSPInformationExtensions", NamespaceURI);
			if (Elem != null)
			{
				FTSPInformationExtensions.LoadFromXML(Elem, ATSLVersion);
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			string NamespaceURI = __Global.GetTSLNamespaceURI(FTSLVersion);
			// Every saved child first takes this node's version so its namespace matches.
			FTSPName.FTSLVersion = FTSLVersion;
			// TSPName, TSPAddress and TSPInformationURI are written even when empty, while the
			// trade name and extensions are left out when empty; order is name, trade name,
			// address, URI, extensions.
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPName, Document);
			if (!FTSPTradeName.IsEmpty())
			{
				FTSPTradeName.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPTradeName, Document);
			}
			
			FTSPAddress.FTSLVersion = FTSLVersion;
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPAddress, Document);
			FTSPInformationURI.FTSLVersion = FTSLVersion;
			TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPInformationURI, Document);
			if (!FTSPInformationExtensions.IsEmpty())
			{
				FTSPInformationExtensions.FTSLVersion = FTSLVersion;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPInformationExtensions, Document);
			}
			
			return Result;
		}

		public TElTSLInternationalNames TSPName
		{
			get
			{
				return FTSPName;
			}
		}

		public TElTSLInternationalNames TSPTradeName
		{
			get
			{
				return FTSPTradeName;
			}
		}

		public TElTSLAddress TSPAddress
		{
			get
			{
				return FTSPAddress;
			}
		}

		public TElTSLMultiLangURIList TSPInformationURI
		{
			get
			{
				return FTSPInformationURI;
			}
		}

		public TElTSLExtensionList TSPInformationExtensions
		{
			get
			{
				return FTSPInformationExtensions;
			}
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLTSPInformation.MetaClass.Instance;
		}

		public new class MetaClass : TElTSLNode.MetaClass
		{
			public new static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLTSPInformation);
			}
			
			public object @new()
			{
				return new TElTSLTSPInformation();
			}
			
			public override object @new(string AXMLName)
			{
				return new TElTSLTSPInformation(AXMLName);
			}
		}
	}
	
	public partial class TElTSLServiceSupplyPoints : TElTSLNode
	{
		/// <summary>
		/// Holds TElTSLAttributedURI objects, each with element name "ServiceSupplyPoint"; this
		/// list owns and frees them.
		/// </summary>
		protected internal SBLists.ArrayList FPoints;
		
		protected internal void  ClearPoints()
		{
			int i = 0;
			int stop = FPoints.Count - 1;
			if (i <= stop)
			{
				do 
				{
					(FPoints[i] as TElTSLAttributedURI).Free();
					FPoints[i] = null;
					i++;
				}
				while (i != stop + 1);
			}
			
			FPoints.Clear();
		}
		
		protected internal int GetCount()
		{
			int Result = FPoints.Count;
			
			return Result;
		}
		
		protected internal string GetPoint(int Index)
		{
			string Result = default(string);
			if ((Index >= 0) && (Index < Count))
			{
				// The string indexer returns only the URI; get_AttrPoints gives the whole point,
				// including URIType.
				Result = (FPoints[Index] as TElTSLAttributedURI).URI;
			}
			else
			{
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		protected internal TElTSLAttributedURI GetAttrPoint(int Index)
		{
			TElTSLAttributedURI Result = default(TElTSLAttributedURI);
			if ((Index >= 0) && (Index < Count))
			{
				Result = FPoints[Index] as TElTSLAttributedURI;
			}
			else
			{
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		
		public TElTSLServiceSupplyPoints() : this("ServiceSupplyPoints")
		{
		}
		
		public TElTSLServiceSupplyPoints(string AXMLName) : base(AXMLName)
		{
			FPoints = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			ClearPoints();
			object obj1 = FPoints;
			SBUtils.__Global.FreeAndNil(ref obj1);
			FPoints = (SBLists.ArrayList)obj1;
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLServiceSupplyPoints))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			ClearPoints();
			TElTSLServiceSupplyPoints SourceObj = Source as TElTSLServiceSupplyPoints;
			TElTSLAttributedURI Point;
			int i = 0;
			int stop = SourceObj.Count - 1;
			if (i <= stop)
			{
				do 
				{
					// New points are built from each source point's URI and URIType through Add,
					// so the copies are independent objects.
					Point = SourceObj.get_AttrPoints(i);
					Add(Point.URI, Point.URIType);
					i++;
				}
				while (i != stop + 1);
			}
		}
		
		public override void  Clear()
		{
			base.Clear();
			ClearPoints();
		}
		
		public override bool IsEmpty()
		{
			bool Result = FPoints.Count == 0;
			
			return Result;
		}
		
		public int Add(string URI)
		{
			int Result;
			// URIType is left at the point's default; use the two-argument overload to set it.
			TElTSLAttributedURI Point = new TElTSLAttributedURI("ServiceSupplyPoint");
			Point.URI = URI;
			Result = FPoints.Add(Point);
			
			return Result;
		}
		
		public int Add(string URI, string URIType)
		{
			int Result;
			TElTSLAttributedURI Point = new TElTSLAttributedURI("ServiceSupplyPoint");
			Point.URI = URI;
			Point.URIType = URIType;
			Result = FPoints.Add(Point);
			
			return Result;
		}

		public void  Insert(int Index, string URI)
		{
			TElTSLAttributedURI Point = new TElTSLAttributedURI("ServiceSupplyPoint");
			Point.URI = URI;
			// Like Add but at a given position; the index goes straight to the list with no range
			// check here.
			FPoints.Insert(Index, Point);
		}
		
		public void Insert(int Index, string URI, string URIType)
		{
			TElTSLAttributedURI Point = new TElTSLAttributedURI("ServiceSupplyPoint");
			Point.URI = URI;
			Point.URIType = URIType;
			FPoints.Insert(Index, Point);
		}
		
		public void  Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				(FPoints[Index] as TElTSLAttributedURI).Free();
				FPoints.RemoveAt(Index);
			}
			else
			{
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			}
		}

		public override void  LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);
			TElXMLDOMNode Node = Element.FirstChild;
			while (Node != null)
			{
				// Element nodes named "ServiceSupplyPoint" are loaded; new points are appended
				// after those already held.
				if ((Node.NodeType == 1) && (Node.LocalName == "ServiceSupplyPoint"))
				{
					TElTSLAttributedURI Point = new TElTSLAttributedURI("ServiceSupplyPoint");
					try 
					{
						Point.LoadFromXML((Node as TElXMLDOMElement), ATSLVersion);
						FPoints.Add(Point);
					}
					catch (Exception )
					{
						// On failure only the point being read is freed before the exception is
						// rethrown; earlier points remain.
						object obj1 = Point;
						SBUtils.__Global.FreeAndNil(ref obj1);
						Point = (TElTSLAttributedURI)obj1;
						throw;
					}
				}
				
				Node = Node.NextSibling;
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			TElXMLDOMElement Elem;
			string s, NamespaceURI;
			
			int i;
			// With version 5 each point is written as a full element through the formatter, so
			// URIType goes out with it; any other version writes a plain text element holding only
			// the URI.
			if (FTSLVersion == 5)
			{
				i = 0;
				int stop = FPoints.Count - 1;
				if (i <= stop)
				{
					do 
					{
						TElTSLAttributedURI Point = FPoints[i] as TElTSLAttributedURI;
						// The point takes this list's version so it writes itself in the matching
						// namespace.
						Point.FTSLVersion = FTSLVersion;
						TElXMLCustomFormatter.AppendElement(Formatter, Result, Point, Document);
						i++;
					}
					while (i != stop + 1);
				}
			}
			else
			{
				NamespaceURI = __Global.GetTSLNamespaceURI(FTSLVersion);
				i = 0;
				int stop = FPoints.Count - 1;
				if (i <= stop)
				{
					do 
					{
						Elem = Document.CreateElementNS(NamespaceURI, "ServiceSupplyPoint");
						// Only the URI text is written on this path; URIType is not saved.
						s = SBXMLUtils.__Global.StringToXMLString((FPoints[i] as TElTSLAttributedURI).URI);
						TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, Elem, s, 0);
						i++;
					}
					while (i != stop + 1);
				}
			}
			
			return Result;
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		/// <summary>
		/// Read-only string view of the URIs; the point objects are reached through get_AttrPoints.
		/// </summary>
		[IndexerName("Points")]
		public string this[int Index]
		{
			get
			{
				return GetPoint(Index);
			}
		}

		/// <summary>
		/// Public access to the stored point object, with the same bounds check as the indexer;
		/// Assign reads source points through it.
		/// </summary>
		public TElTSLAttributedURI get_AttrPoints(int Index)
		{
			return GetAttrPoint(Index);
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLServiceSupplyPoints.MetaClass.Instance;
		}

		public new class MetaClass : TElTSLNode.MetaClass
		{
			public new static readonly MetaClass Instance;
			
			static MetaClass()
			{
				// The single MetaClass object is created here once and shared by every list of
				// this class.
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLServiceSupplyPoints);
			}
			
			public object @new()
			{
				// Builds a list with the default "ServiceSupplyPoints" element name.
				return new TElTSLServiceSupplyPoints();
			}
			
			public override object @new(string AXMLName)
			{
				// Builds a list that will load and save under the given element name.
				return new TElTSLServiceSupplyPoints(AXMLName);
			}
		}
	}
}
