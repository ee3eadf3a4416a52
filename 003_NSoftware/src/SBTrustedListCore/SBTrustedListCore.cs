/*
 * Four XML-backed nodes for a trusted list, each built on TElTSLNode. Three of them are owning
 * collections: the pointers-to-other-lists collection, the service digital identities collection,
 * and the digital identities collection. The fourth pairs textual entries with arbitrary-content
 * entries. Each node follows the same life cycle: LoadFromXML appends children read from matching
 * child elements, and SaveToXML lets the base create the element and then appends one element per
 * child through the formatter. Assign deep-copies, Clear and Destroy free every owned child, and a
 * nested singleton MetaClass lets callers create the node by type. The identity lists also answer
 * whether a certificate matches, or was issued by, any identity they hold.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBLists;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBConstants;
using SBRDN;
using SBXMLUtils;
using SBXMLParser;
using SBXMLCore;
using SBXMLDefs;
using SBHashFunction;
using ECCUtils;
using SBCustomCertStorage;
using SBPEM;
namespace SBTrustedListCore
{
  /// <summary>
  /// Owns every TElTSLOtherTSLPointer in FPointers: Clear, Delete, Assign and Destroy free the
  /// items, so an added pointer must not also be freed by the caller.
  /// </summary>
  public class TElTSLOtherTSLPointers : TElTSLNode
  {
    /// <summary>
    /// Untyped list whose items are all treated as TElTSLOtherTSLPointer; the casts elsewhere
    /// assume nothing else is stored here.
    /// </summary>
    protected internal ArrayList FPointers;

    /// <summary>
    /// Frees each pointer and then empties the list. The do/while walks index 0 to Count-1
    /// inclusive; with an empty list stop is -1, so the guard skips the loop entirely. Nulling each
    /// slot before Clear keeps no freed object reachable through the list.
    /// </summary>
    protected internal void ClearPointers()
    {
      {
        int stop = FPointers.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            (FPointers[index] as TElTSLOtherTSLPointer).Free();
            FPointers[index] = null;
          } while (index++ != stop);
      }
      FPointers.Clear();
    }
    
    protected internal int GetCount()
    {
      int result = FPointers.Count;
      return result;
    }
    
    /// <summary>
    /// Backs the indexer. Valid indexes are 0 to Count-1; for example, with 3 pointers, index 3 or
    /// -1 raises EElTSLError 741379 with the index in the message.
    /// </summary>
    protected internal TElTSLOtherTSLPointer GetOtherTSLPointer(int Index)
    {
      TElTSLOtherTSLPointer result;
      if ((Index >= 0) && (Index < this.Count))
        result = FPointers[Index] as TElTSLOtherTSLPointer;
      else
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
      return result;
    }

    /// <summary>
    /// The parameterless form uses the default element name for this collection; the other
    /// constructor lets a parent reuse the class under a different element name.
    /// </summary>
    public TElTSLOtherTSLPointers() : this("PointersToOtherTSL")
    {
    }
    
    public TElTSLOtherTSLPointers(string AXMLName) : base(AXMLName)
    {
      FPointers = new ArrayList();
    }
    
    /// <summary>
    /// Frees the contained pointers before the list itself, then lets the base release its own
    /// state; reversing the first two steps would lose the references needed to free the items.
    /// </summary>
    public override void Destroy()
    {
      ClearPointers();
      object tempObject = FPointers;
      SBUtils.__Global.FreeAndNil(ref tempObject);
      FPointers = tempObject as ArrayList;
      base.Destroy();
    }
    
    /// <summary>
    /// Deep copy: each source pointer is cloned into a new object via its own Assign, so the two
    /// collections never share items. A source of any other node type raises EElTSLError 741381
    /// before anything is changed.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLOtherTSLPointers))
        throw new EElTSLError(741381, "Invalid type cast");
      base.Assign(Source);
      // Existing items are freed first so the copy replaces, rather than extends, the current
      // contents.
      ClearPointers();
      TElTSLOtherTSLPointers _Source = Source as TElTSLOtherTSLPointers;
      TElTSLOtherTSLPointer newPointer;
      {
        int stop = _Source.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            newPointer = new TElTSLOtherTSLPointer();
            newPointer.Assign(_Source[index]);
            FPointers.Add(newPointer);
          } while (index++ != stop);
      }
    }
    
    /// <summary>
    /// Resets the base state and frees all pointers, leaving an empty collection that IsEmpty
    /// reports as true.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      ClearPointers();
    }
    
    /// <summary>
    /// Only the item count decides emptiness; base-node state is not consulted here.
    /// </summary>
    public override bool IsEmpty()
    {
      bool result = FPointers.Count == 0;
      return result;
    }
    
    /// <summary>
    /// Appends a fresh, default-constructed pointer and returns its index, so a caller can fill it
    /// in through the indexer.
    /// </summary>
    public int Add()
    {
      int result = FPointers.Add(new TElTSLOtherTSLPointer());
      return result;
    }
    
    /// <summary>
    /// Takes ownership of the given pointer and renames its element to OtherTSLPointer so it saves
    /// under the name LoadFromXML looks for. A null argument adds nothing and returns -1 instead of
    /// an index.
    /// </summary>
    public int Add(TElTSLOtherTSLPointer OtherTSLPointer)
    {
      int result;
      if (OtherTSLPointer == null) {
        result =  -(1);
        return result;
      }
      OtherTSLPointer.FXMLName = "OtherTSLPointer";
      result = FPointers.Add(OtherTSLPointer);
      return result;
    }
    
    /// <summary>
    /// Passes straight through to ArrayList.Insert, which throws ArgumentOutOfRangeException
    /// outside 0 to Count; the element name of the inserted item is left as it is.
    /// </summary>
    public void Insert(int Index, TElTSLOtherTSLPointer OtherTSLPointer)
    {
      FPointers.Insert(Index, OtherTSLPointer);
    }
    
    /// <summary>
    /// Frees the pointer before removing its slot, so the caller must not keep using an item
    /// obtained earlier from that index.
    /// </summary>
    public void Delete(int Index)
    {
      if ((Index >= 0) && (Index < this.Count))
        {
          (FPointers[Index] as TElTSLOtherTSLPointer).Free();
          FPointers.RemoveAt(Index);
        }
      else
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
    }
    /// <summary>
    /// Appends rather than replaces: existing pointers stay and each OtherTSLPointer child element
    /// (node type 1, an element node) is loaded into a new object. Other child elements and
    /// non-element nodes such as text or comments are skipped.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      for (TElXMLDOMNode currNode = Element.FirstChild; currNode != null; currNode = currNode.NextSibling)
        if ((currNode.NodeType == (1)) && (currNode.LocalName == "OtherTSLPointer"))
          {
            TElTSLOtherTSLPointer newOtherTSLPointer = new TElTSLOtherTSLPointer();
            // If loading a child throws, that half-built pointer is freed and the exception
            // rethrown; pointers loaded from earlier siblings remain in the list.
            try
            {
              newOtherTSLPointer.LoadFromXML(currNode as TElXMLDOMElement, ATSLVersion);
              FPointers.Add(newOtherTSLPointer);
            }
            catch (Exception)
            {
              object tempObject = newOtherTSLPointer;
              SBUtils.__Global.FreeAndNil(ref tempObject);
              newOtherTSLPointer = tempObject as TElTSLOtherTSLPointer;
              throw;
            }
          }
    }
    /// <summary>
    /// The base call produces this node's own element; each pointer is then given this node's TSL
    /// version before being appended, so children serialize in the same version as their parent.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
      TElTSLOtherTSLPointer currPointer;
      {
        int stop = FPointers.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currPointer = FPointers[index] as TElTSLOtherTSLPointer;
            currPointer.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, currPointer, Document);
          } while (index++ != stop);
      }
      return result;
    }
    /// <summary>
    /// Reads through GetCount, which is the bound used by the indexer and Delete checks.
    /// </summary>
    public int Count
    { 
      get {
        return GetCount();
      }
    }
    /// <summary>
    /// IndexerName makes the indexer visible to other .NET languages as OtherTSLPointers instead of
    /// the default Item.
    /// </summary>
    [IndexerName("OtherTSLPointers")]
    public TElTSLOtherTSLPointer this[int Index]
    {
      get { return GetOtherTSLPointer(Index); }
    }
    /// <summary>
    /// Returns the shared MetaClass singleton so code holding only a TElTSLNode can learn the
    /// actual type or create a new instance of it.
    /// </summary>
    public override TElTSLNode.MetaClass GetMetaClass()
    {
      return TElTSLOtherTSLPointers.MetaClass.Instance;
    }
    /// <summary>
    /// Factory and type descriptor for this node. Instance is built once, in the static
    /// constructor, and the constructor is protected so other code uses that single instance.
    /// </summary>
    public class MetaClass : TElTSLNode.MetaClass
    {
      public static readonly MetaClass Instance;
      protected MetaClass() : base()
      {
      }
      static MetaClass()
      {
        Instance = new MetaClass();
      }
      public override Type ActualType()
      { return typeof(TElTSLOtherTSLPointers); }
      /// <summary>
      /// Not an override: reachable only through a reference typed as this MetaClass, and it uses
      /// the default element name.
      /// </summary>
      public object @new()
      { return new TElTSLOtherTSLPointers(); }
      public override object @new(string AXMLName)
      { return new TElTSLOtherTSLPointers(AXMLName); }
    }
  } // TElTSLOtherTSLPointers


  /// <summary>
  /// Holds two independent child lists read from and written to the same parent element: textual
  /// entries and entries of arbitrary XML content.
  /// </summary>
  public class TElTSLAdditionalInformation : TElTSLNode
  {
    protected internal TElTSLMultiLangStringList FTextualInformation;
    protected internal TElTSLAnyTypeList FOtherInformation;

    public TElTSLAdditionalInformation() : this("AdditionalInformation")
    {
    }
    
    public TElTSLAdditionalInformation(string AXMLName) : base(AXMLName)
    {
      FTextualInformation = new TElTSLMultiLangStringList();
      FOtherInformation = new TElTSLAnyTypeList();
    }
    
    /// <summary>
    /// Frees both owned lists and then the base; the fields are left null afterwards, so the node
    /// must not be used after Destroy.
    /// </summary>
    public override void Destroy()
    {
      object tempObject = FTextualInformation;
      SBUtils.__Global.FreeAndNil(ref tempObject);
      FTextualInformation = tempObject as TElTSLMultiLangStringList;
      tempObject = FOtherInformation;
      SBUtils.__Global.FreeAndNil(ref tempObject);
      FOtherInformation = tempObject as TElTSLAnyTypeList;
      base.Destroy();
    }
    
    /// <summary>
    /// Copies by delegating to each list's own Assign, after the type check raises EElTSLError
    /// 741381 for any other node type.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLAdditionalInformation))
        throw new EElTSLError(741381, "Invalid type cast");
      base.Assign(Source);
      FTextualInformation.Assign((Source as TElTSLAdditionalInformation).FTextualInformation);
      FOtherInformation.Assign((Source as TElTSLAdditionalInformation).FOtherInformation);
    }
    
    public override void Clear()
    {
      base.Clear();
      FTextualInformation.Clear();
      FOtherInformation.Clear();
    }
    
    /// <summary>
    /// Empty only when both lists have no entries; a single entry in either list makes the node
    /// non-empty.
    /// </summary>
    public override bool IsEmpty()
    {
      bool result = (FTextualInformation.Count == 0) && (FOtherInformation.Count == 0);
      return result;
    }
    /// <summary>
    /// Dispatches child elements by local name: TextualInformation goes to the text list and
    /// OtherInformation to the other list, while any other child is ignored. Entries are appended
    /// to what the lists already hold.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      for (TElXMLDOMNode currNode = Element.FirstChild; currNode != null; currNode = currNode.NextSibling)
        if ((currNode.NodeType == (1)) && (currNode.LocalName == "TextualInformation"))
          {
            // Built with the TextualInformation element name; on a load failure it is freed and
            // the exception propagates, keeping entries from earlier siblings.
            TElTSLMultiLangString newInfo = new TElTSLMultiLangString("TextualInformation");
            object tempObject;
            try
            {
              newInfo.LoadFromXML(currNode as TElXMLDOMElement, ATSLVersion);
              FTextualInformation.Add(newInfo);
            }
            catch (Exception)
            {
              tempObject = newInfo;
              SBUtils.__Global.FreeAndNil(ref tempObject);
              newInfo = tempObject as TElTSLMultiLangString;
              throw;
            }
          }
        else if ((currNode.NodeType == (1)) && (currNode.LocalName == "OtherInformation"))
          {
            TElTSLAnyType newValue = new TElTSLAnyType("OtherInformation");
            object tempObject;
            try
            {
              newValue.LoadFromXML(currNode as TElXMLDOMElement, ATSLVersion);
              FOtherInformation.Add(newValue);
            }
            catch (Exception)
            {
              tempObject = newValue;
              SBUtils.__Global.FreeAndNil(ref tempObject);
              newValue = tempObject as TElTSLAnyType;
              throw;
            }
          }
    }
    
    /// <summary>
    /// Writes all textual entries first and then all other entries, so the original interleaving of
    /// the two kinds in the loaded XML is not kept. Each entry's element name and version are
    /// forced before appending, which means an entry added under any name still saves as the
    /// expected element.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
      TElTSLMultiLangString currString;
      TElTSLAnyType currValue;
      {
        int stop = FTextualInformation.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currString = FTextualInformation[index];
            currString.FXMLName = "TextualInformation";
            currString.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, currString, Document);
          } while (index++ != stop);
      }
      {
        int stop = FOtherInformation.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currValue = FOtherInformation[index];
            currValue.FXMLName = "OtherInformation";
            currValue.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, currValue, Document);
          } while (index++ != stop);
      }
      return result;
    }
    
    /// <summary>
    /// Searches the OtherInformation entries in order and, within each entry's XML content, its
    /// direct child elements for a SchemeTerritory element in the TSL namespace for this node's
    /// version. Returns the text of the first match, or an empty string when there are no entries,
    /// an entry has no XML content, or nothing matches.
    /// </summary>
    public string GetSchemeTerritory()
    {
      string result = "";
      TElTSLAnyType currValue;
      TElXMLDOMNode currNode;
      {
        int stop = OtherInformation.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currValue = OtherInformation[index];
            if (currValue.XMLValue != null)
              for (currNode = currValue.XMLValue.FirstChild; currNode != null; currNode = currNode.NextSibling)
                if ((currNode.NodeType == (1)) && (currNode.LocalName == "SchemeTerritory") && (currNode.NamespaceURI == __Global.GetTSLNamespaceURI(FTSLVersion)))
                  {
                    result = (currNode as TElXMLDOMElement).TextContent;
                    return result;
                  }
          } while (index++ != stop);
      }
      return result;
    }
    
    /// <summary>
    /// Same first-match search as GetSchemeTerritory, but for a MimeType element under one fixed
    /// namespace URI, independent of the TSL version.
    /// </summary>
    public string GetMimeType()
    {
      string result = "";
      TElTSLAnyType currValue;
      TElXMLDOMNode currNode;
      {
        int stop = OtherInformation.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currValue = OtherInformation[index];
            if (currValue.XMLValue != null)
              for (currNode = currValue.XMLValue.FirstChild; currNode != null; currNode = currNode.NextSibling)
                if ((currNode.NodeType == (1)) && (currNode.LocalName == "MimeType") && (currNode.NamespaceURI == "http://uri.etsi.org/02231/v2/additionaltypes#"))
                  {
                    result = (currNode as TElXMLDOMElement).TextContent;
                    return result;
                  }
          } while (index++ != stop);
      }
      return result;
    }
    
    public TElTSLMultiLangStringList TextualInformation
    { 
      get {
        return FTextualInformation;
      }
    }
    
    public TElTSLAnyTypeList OtherInformation
    { 
      get {
        return FOtherInformation;
      }
    }
    public override TElTSLNode.MetaClass GetMetaClass()
    {
      return TElTSLAdditionalInformation.MetaClass.Instance;
    }
    public class MetaClass : TElTSLNode.MetaClass
    {
      public static readonly MetaClass Instance;
      protected MetaClass() : base()
      {
      }
      static MetaClass()
      {
        Instance = new MetaClass();
      }
      public override Type ActualType()
      { return typeof(TElTSLAdditionalInformation); }
      public object @new()
      { return new TElTSLAdditionalInformation(); }
      public override object @new(string AXMLName)
      { return new TElTSLAdditionalInformation(AXMLName); }
    }
  } // TElTSLAdditionalInformation


  /// <summary>
  /// Owning collection of TElTSLDigitalIdentityList items, each saved as its own
  /// ServiceDigitalIdentity child element; freeing and copying work as in TElTSLOtherTSLPointers.
  /// </summary>
  public class TElTSLServiceDigitalIdentityList : TElTSLNode
  {
    protected internal ArrayList FIdLists;

    /// <summary>
    /// Frees each identity list and empties the collection; the inclusive do/while runs 0 to
    /// Count-1 and is skipped when the count is 0.
    /// </summary>
    protected internal void ClearServiceDigitalIdentities()
    {
      {
        int stop = FIdLists.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            (FIdLists[index] as TElTSLDigitalIdentityList).Free();
            FIdLists[index] = null;
          } while (index++ != stop);
      }
      FIdLists.Clear();
    }
    
    protected internal int GetCount()
    {
      int result = FIdLists.Count;
      return result;
    }
    
    /// <summary>
    /// Backs the indexer; any index outside 0 to Count-1 raises EElTSLError 741379.
    /// </summary>
    protected internal TElTSLDigitalIdentityList GetServiceDigitalIdentity(int Index)
    {
      TElTSLDigitalIdentityList result;
      if ((Index >= 0) && (Index < this.Count))
        result = FIdLists[Index] as TElTSLDigitalIdentityList;
      else
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
      return result;
    }

    public TElTSLServiceDigitalIdentityList() : this("ServiceDigitalIdentities")
    {
    }
    
    public TElTSLServiceDigitalIdentityList(string AXMLName) : base(AXMLName)
    {
      FIdLists = new ArrayList();
    }
    
    public override void Destroy()
    {
      ClearServiceDigitalIdentities();
      object tempObject = FIdLists;
      SBUtils.__Global.FreeAndNil(ref tempObject);
      FIdLists = tempObject as ArrayList;
      base.Destroy();
    }
    
    /// <summary>
    /// Deep copy: every source identity list is cloned into a new object after the current ones are
    /// freed, and a source of the wrong type raises 741381.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLServiceDigitalIdentityList))
        throw new EElTSLError(741381, "Invalid type cast");
      base.Assign(Source);
      ClearServiceDigitalIdentities();
      TElTSLServiceDigitalIdentityList _Source = Source as TElTSLServiceDigitalIdentityList;
      TElTSLDigitalIdentityList newIdList;
      {
        int stop = _Source.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            newIdList = new TElTSLDigitalIdentityList();
            newIdList.Assign(_Source[index]);
            FIdLists.Add(newIdList);
          } while (index++ != stop);
      }
    }
    
    public override void Clear()
    {
      base.Clear();
      ClearServiceDigitalIdentities();
    }
    
    public override bool IsEmpty()
    {
      bool result = FIdLists.Count == 0;
      return result;
    }
    
    public int Add()
    {
      int result = FIdLists.Add(new TElTSLDigitalIdentityList());
      return result;
    }
    
    /// <summary>
    /// Takes ownership and renames the item's element to ServiceDigitalIdentity to match what
    /// LoadFromXML reads; null returns -1 and changes nothing.
    /// </summary>
    public int Add(TElTSLDigitalIdentityList IdList)
    {
      int result;
      if (IdList == null) {
        result =  -(1);
        return result;
      }
      IdList.FXMLName = "ServiceDigitalIdentity";
      result = FIdLists.Add(IdList);
      return result;
    }
    
    public void Insert(int Index, TElTSLDigitalIdentityList IdList)
    {
      FIdLists.Insert(Index, IdList);
    }
    
    /// <summary>
    /// Frees the identity list before removing it, so references taken earlier from that index
    /// become unusable.
    /// </summary>
    public void Delete(int Index)
    {
      if ((Index >= 0) && (Index < this.Count))
        {
          (FIdLists[Index] as TElTSLDigitalIdentityList).Free();
          FIdLists.RemoveAt(Index);
        }
      else
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
    }
    /// <summary>
    /// Appends one identity list per ServiceDigitalIdentity child element; a child that fails to
    /// load is freed and the error rethrown, while earlier children stay.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      for (TElXMLDOMNode currNode = Element.FirstChild; currNode != null; currNode = currNode.NextSibling)
        if ((currNode.NodeType == (1)) && (currNode.LocalName == "ServiceDigitalIdentity"))
          {
            TElTSLDigitalIdentityList newIdList = new TElTSLDigitalIdentityList();
            try
            {
              newIdList.LoadFromXML(currNode as TElXMLDOMElement, ATSLVersion);
              FIdLists.Add(newIdList);
            }
            catch (Exception)
            {
              object tempObject = newIdList;
              SBUtils.__Global.FreeAndNil(ref tempObject);
              newIdList = tempObject as TElTSLDigitalIdentityList;
              throw;
            }
          }
    }
    /// <summary>
    /// Propagates this node's TSL version to each identity list before appending it under the
    /// base-created element.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
      TElTSLDigitalIdentityList currId;
      {
        int stop = FIdLists.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currId = FIdLists[index] as TElTSLDigitalIdentityList;
            currId.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, currId, Document);
          } while (index++ != stop);
      }
      return result;
    }
    public int Count
    { 
      get {
        return GetCount();
      }
    }
    /// <summary>
    /// Exposed to other .NET languages as ServiceDigitalIdentities rather than Item.
    /// </summary>
    [IndexerName("ServiceDigitalIdentities")]
    public TElTSLDigitalIdentityList this[int Index]
    {
      get { return GetServiceDigitalIdentity(Index); }
    }
    public override TElTSLNode.MetaClass GetMetaClass()
    {
      return TElTSLServiceDigitalIdentityList.MetaClass.Instance;
    }
    /// <summary>
    /// Singleton type descriptor and factory, created once in the static constructor.
    /// </summary>
    public class MetaClass : TElTSLNode.MetaClass
    {
      public static readonly MetaClass Instance;
      protected MetaClass() : base()
      {
      }
      static MetaClass()
      {
        Instance = new MetaClass();
      }
      public override Type ActualType()
      { return typeof(TElTSLServiceDigitalIdentityList); }
      public object @new()
      { return new TElTSLServiceDigitalIdentityList(); }
      public override object @new(string AXMLName)
      { return new TElTSLServiceDigitalIdentityList(AXMLName); }
    }
  } // TElTSLServiceDigitalIdentityList


  /// <summary>
  /// Owning collection of TElTSLDigitalIdentity items saved as DigitalId child elements. It also
  /// answers certificate queries by asking each identity in turn.
  /// </summary>
  public class TElTSLDigitalIdentityList : TElTSLNode
  {
    protected internal ArrayList FIdentities;

    /// <summary>
    /// Frees each identity and then empties the list; nothing runs when the list is already empty
    /// because stop is -1.
    /// </summary>
    protected internal void ClearDigitalIdentities()
    {
      {
        int stop = FIdentities.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            (FIdentities[index] as TElTSLDigitalIdentity).Free();
            FIdentities[index] = null;
          } while (index++ != stop);
      }
      FIdentities.Clear();
    }
    
    protected internal int GetCount()
    {
      int result = FIdentities.Count;
      return result;
    }
    
    /// <summary>
    /// Backs the indexer; for example, with 2 identities only indexes 0 and 1 are accepted, and any
    /// other raises 741379.
    /// </summary>
    protected internal TElTSLDigitalIdentity GetDigitalIdentity(int Index)
    {
      TElTSLDigitalIdentity result;
      if ((Index >= 0) && (Index < this.Count))
        result = FIdentities[Index] as TElTSLDigitalIdentity;
      else
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
      return result;
    }

    public TElTSLDigitalIdentityList() : this("ServiceDigitalIdentity")
    {
    }
    
    public TElTSLDigitalIdentityList(string AXMLName) : base(AXMLName)
    {
      FIdentities = new ArrayList();
    }
    
    public override void Destroy()
    {
      ClearDigitalIdentities();
      object tempObject = FIdentities;
      SBUtils.__Global.FreeAndNil(ref tempObject);
      FIdentities = tempObject as ArrayList;
      base.Destroy();
    }
    
    /// <summary>
    /// Replaces the contents with fresh copies of every source identity, so later changes to the
    /// source do not affect this list.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLDigitalIdentityList))
        throw new EElTSLError(741381, "Invalid type cast");
      base.Assign(Source);
      ClearDigitalIdentities();
      TElTSLDigitalIdentityList _Source = Source as TElTSLDigitalIdentityList;
      TElTSLDigitalIdentity newId;
      {
        int stop = _Source.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            newId = new TElTSLDigitalIdentity();
            newId.Assign(_Source[index]);
            FIdentities.Add(newId);
          } while (index++ != stop);
      }
    }
    
    public override void Clear()
    {
      base.Clear();
      ClearDigitalIdentities();
    }
    
    public override bool IsEmpty()
    {
      bool result = FIdentities.Count == 0;
      return result;
    }
    
    public int Add()
    {
      int result = FIdentities.Add(new TElTSLDigitalIdentity());
      return result;
    }
    
    /// <summary>
    /// Takes ownership and sets the element name to DigitalId so the item reloads through
    /// LoadFromXML; null yields -1.
    /// </summary>
    public int Add(TElTSLDigitalIdentity DigitalId)
    {
      int result;
      if (DigitalId == null) {
        result =  -(1);
        return result;
      }
      DigitalId.FXMLName = "DigitalId";
      result = FIdentities.Add(DigitalId);
      return result;
    }
    
    public void Insert(int Index, TElTSLDigitalIdentity DigitalId)
    {
      FIdentities.Insert(Index, DigitalId);
    }
    
    /// <summary>
    /// Frees the identity, then closes the gap, so items after it shift down by one index.
    /// </summary>
    public void Delete(int Index)
    {
      if ((Index >= 0) && (Index < this.Count))
        {
          (FIdentities[Index] as TElTSLDigitalIdentity).Free();
          FIdentities.RemoveAt(Index);
        }
      else
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
    }
    /// <summary>
    /// Appends one identity per DigitalId child element; other children are skipped, and on a load
    /// failure the new identity is freed and the error rethrown.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      for (TElXMLDOMNode currNode = Element.FirstChild; currNode != null; currNode = currNode.NextSibling)
        if ((currNode.NodeType == (1)) && (currNode.LocalName == "DigitalId"))
          {
            TElTSLDigitalIdentity newId = new TElTSLDigitalIdentity();
            try
            {
              newId.LoadFromXML(currNode as TElXMLDOMElement, ATSLVersion);
              FIdentities.Add(newId);
            }
            catch (Exception)
            {
              object tempObject = newId;
              SBUtils.__Global.FreeAndNil(ref tempObject);
              newId = tempObject as TElTSLDigitalIdentity;
              throw;
            }
          }
    }
    /// <summary>
    /// Each identity inherits this list's TSL version before being serialized under the element
    /// created by the base.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
      TElTSLDigitalIdentity currId;
      {
        int stop = FIdentities.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currId = FIdentities[index] as TElTSLDigitalIdentity;
            currId.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, currId, Document);
          } while (index++ != stop);
      }
      return result;
    }
    
    /// <summary>
    /// True as soon as any identity, checked in list order, matches the certificate; an empty list
    /// always yields false.
    /// </summary>
    public bool IsMatch(TElX509Certificate Cert)
    {
      bool result;
      TElTSLDigitalIdentity currIdentity;
      {
        int stop = FIdentities.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currIdentity = FIdentities[index] as TElTSLDigitalIdentity;
            if (currIdentity.IsMatch(Cert))
              {
                result = true;
                return result;
              }
          } while (index++ != stop);
      }
      result = false;
      return result;
    }
    
    /// <summary>
    /// True when any identity reports that it issued SubjectCert; the search stops at the first
    /// such identity, and an empty list gives false.
    /// </summary>
    public bool IsIssued(TElX509Certificate SubjectCert)
    {
      bool result;
      TElTSLDigitalIdentity currIdentity;
      {
        int stop = FIdentities.Count - 1;
        int index = 0;
        if (index <= stop)
          do {
            currIdentity = FIdentities[index] as TElTSLDigitalIdentity;
            if (currIdentity.IsIssued(SubjectCert))
              {
                result = true;
                return result;
              }
          } while (index++ != stop);
      }
      result = false;
      return result;
    }
    
    public int Count
    { 
      get {
        return GetCount();
      }
    }
    /// <summary>
    /// Exposed to other .NET languages as DigitalIdentities rather than Item.
    /// </summary>
    [IndexerName("DigitalIdentities")]
    public TElTSLDigitalIdentity this[int Index]
    {
      get { return GetDigitalIdentity(Index); }
    }
    public override TElTSLNode.MetaClass GetMetaClass()
    {
      return TElTSLDigitalIdentityList.MetaClass.Instance;
    }
    public class MetaClass : TElTSLNode.MetaClass
    {
      public static readonly MetaClass Instance;
      protected MetaClass() : base()
      {
      }
      static MetaClass()
      {
        Instance = new MetaClass();
      }
      public override Type ActualType()
      { return typeof(TElTSLDigitalIdentityList); }
      public object @new()
      { return new TElTSLDigitalIdentityList(); }
      public override object @new(string AXMLName)
      { return new TElTSLDigitalIdentityList(AXMLName); }
    }
  } // TElTSLDigitalIdentityList


} // SBTrustedListCore
