/*
 * Models WebDAV and CardDAV request parts as disposable objects that read themselves from XML DOM
 * elements and write themselves back: a CardDAV filter holding prop-filter children, an access
 * control list of entries, and ACL restriction flags with a required principal. Each LoadFromXML
 * checks the element's local name, then walks or selects child elements and builds child objects
 * that it owns. Each SaveToXML creates namespaced child elements under an element the caller
 * supplies and lets each child fill its own. Container classes free what they hold in Destroy.
 * Structural errors surface as a false result for filters and as an EElWebDAVError for ACLs and
 * restrictions, and the element's inner XML is traced to the global dumper when one is set and its
 * level isn't ddlNone.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLUtils;
using SBLists;
using SBStringList;
using SBDumper;
using SBBaseClasses;

using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBWebDAVCommon
{
  /// <summary>
  /// CardDAV filter whose prop-filter children are combined by an anyof or allof test; it passes a
  /// null parent to the base, so it starts as the root of its path.
  /// </summary>
  public class TElCardDavFilter : TElWebDAVFilter
  {
    /// <summary>
    /// Combination mode for the prop filters; it starts as wdftAnyOf, and SaveToXML leaves that
    /// value implicit by writing a test attribute only for allof.
    /// </summary>
    protected internal TSBWebDAVFilterTest FTest;
    /// <summary>
    /// Owned list of TElCardDavPropFilter objects; Destroy frees each entry, so an item must not be
    /// freed elsewhere while it is still listed.
    /// </summary>
    protected internal ArrayList FPropFilters;

    /// <summary>
    /// Returns null instead of throwing for an out-of-range index, e.g. index 2 of a two-item list
    /// gives null; the PropFilters indexer relies on this.
    /// </summary>
    protected internal TElCardDavPropFilter GetPropFilter(int  Index)
    {
      TElCardDavPropFilter Result ;

      if ((Index >= 0) && (Index < FPropFilters.Count))
        Result = FPropFilters[Index] as TElCardDavPropFilter;
      else
        Result = null;
      return Result;
    }

    protected internal int GetPropFilterCount()
    {
      int Result = FPropFilters.Count;
      return Result;
    }
    /// <summary>
    /// Starts with the anyof test and an empty prop-filter list.
    /// </summary>
    public TElCardDavFilter() : base(null)
    {
      FTest = TSBWebDAVFilterTest.wdftAnyOf;
      FPropFilters = new ArrayList();
    }

    /// <summary>
    /// Frees every contained prop filter first, then the list, then the base object.
    /// </summary>
    public override void  Destroy()
    {
      int i;

      for (i = 0; i <= FPropFilters.Count - 1; i++)
        (FPropFilters[i] as TElCardDavPropFilter).Free();

      // The list goes through an object variable because FreeAndNil takes an object by ref;
      // whatever it leaves there is written back to the field.
      object ListObj = FPropFilters;
      FreeAndNil(ref ListObj);
      FPropFilters = (ArrayList)ListObj;

      base.Destroy();
    }

    /// <summary>
    /// Parses a filter element and appends one prop filter per child; it returns false rather than
    /// throwing for a wrong element name, an unknown test value or an unexpected child element.
    /// </summary>
    public override bool  LoadFromXML(TElXMLDOMElement Element)
    {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavFilter", "LoadFromXML", "Element: " + Element.InnerXML);

      bool Result = false;
      TElXMLDOMAttr Attr;
      TElXMLDOMNode Node;
      TElCardDavPropFilter PropFilter;

      // Only the local name is compared here, not the namespace.
      if (!StringEquals(Element.LocalName, "filter"))
        return Result;

      // Without a test attribute FTest keeps its current value, which is anyof for a freshly built
      // filter.
      Attr = Element.GetAttributeNode("test");
      if (Attr != null)
      {
        if (StringEquals(Attr.Value, "anyof"))
          FTest = TSBWebDAVFilterTest.wdftAnyOf;
        else if (StringEquals(Attr.Value, "allof"))
          FTest = TSBWebDAVFilterTest.wdftAllOf;
        else
          return Result;
      }

      Node = Element.FirstChild as TElXMLDOMNode;

      // Text, comment and other non-element nodes are skipped, but every element child must be a
      // carddav prop-filter, otherwise parsing stops with false.
      while (Node != null)
      {
        if (Node is TElXMLDOMElement)
        {
          if (StringEquals(Node.NamespaceURI, "urn:ietf:params:xml:ns:carddav"))
          {
            if (StringEquals(Node.LocalName, "prop-filter"))
              PropFilter = new TElCardDavPropFilter(this);
            else
              return Result;

            // A prop filter that fails to load is freed here because it is not yet in
            // FPropFilters; filters added for earlier siblings stay in the list after a false
            // return.
            if (!PropFilter.LoadFromXML(Node as TElXMLDOMElement))
            {
              object PropFilterObj = PropFilter;
              FreeAndNil(ref PropFilterObj); 
              return Result;
            }

            // Only fully loaded children reach the list, and loading twice appends to the existing
            // entries rather than replacing them.
            FPropFilters.Add(PropFilter);
          }
          else 
            return Result;
        }

        Node = Node.NextSibling;
      }

      Result = true;
      return Result;
    }

    /// <summary>
    /// Writes the test attribute and one carddav prop-filter element per held filter, in list
    /// order; each child element is appended to Element before the prop filter fills it.
    /// </summary>
    public override void  SaveToXML(TElXMLDOMElement Element)
    {
      // For anyof no attribute is written, so a freshly built filter reading this output lands on
      // anyof by default.
      if (this.FTest == TSBWebDAVFilterTest.wdftAllOf)
        Element.SetAttribute("test", "allof");
         
      TElXMLDOMDocument Doc = Element.OwnerDocument;
      TElCardDavPropFilter PropFilter;
      TElXMLDOMElement PropFilterElement;

      for (int i = 0; i <= FPropFilters.Count - 1; i++)
      {
        PropFilterElement = Doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "prop-filter");
        Element.AppendChild(PropFilterElement);

        PropFilter = FPropFilters[i] as TElCardDavPropFilter;
        PropFilter.SaveToXML(PropFilterElement);
      }

      // Tracing runs after the children are appended, so the dump shows the written content.
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElCardDavFilter", "SaveToXML", "Element: " + Element.InnerXML);
    }

    /// <summary>
    /// The filter takes ownership of PropFilter, which Destroy will free; the return value is the
    /// new item's index.
    /// </summary>
    public int  AddPropFilter(TElCardDavPropFilter PropFilter)
    {
      int Result = FPropFilters.Add(PropFilter);
      return Result;
    }

    /// <summary>
    /// Out-of-range indexes are ignored, and the removed prop filter is not freed, so the caller
    /// becomes responsible for it.
    /// </summary>
    public void  RemovePropFilter(int  Index)
    {
      if ((Index >= 0) && (Index < FPropFilters.Count))
        FPropFilters.RemoveAt(Index);
    }

    #region Property Accessors

    public TSBWebDAVFilterTest Test {
      get { return FTest; }
      set { FTest = value; } 
    }

    public int PropFilterCount {
      get { return GetPropFilterCount(); } 
    }

    /// <summary>
    /// Read-only indexer named PropFilters; it returns null for invalid indexes through
    /// GetPropFilter.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("PropFilters")]
    public TElCardDavPropFilter this[int Index] { 
      get { return GetPropFilter(Index); } 
    }

    #endregion
  }

  /// <summary>
  /// Base for filter nodes that form a chain of parents with optional names; LoadFromXML and
  /// SaveToXML throw until a subclass overrides them.
  /// </summary>
  public class TElWebDAVFilter : SBBaseClasses.TSBDisposableBase
  {
    protected internal TElWebDAVFilter FParent;
    protected internal string FName;

    /// <summary>
    /// Builds a slash-separated path by following Parent links up to the root and prepending each
    /// non-empty name. Example: a root named "a", an unnamed child and a grandchild named "c" give
    /// "/a/c", and a chain with no names gives EmptyString.
    /// </summary>
    protected internal string GetFullPath()
    {
      string Result = EmptyString;
      TElWebDAVFilter Current = this;

      while (Current != null)
      {
        if (Current.Name != null && Current.Name.Length > 0)
          Result = '/' + Current.Name + Result;

        Current = Current.Parent;
      }

      return Result;
    }

    /// <summary>
    /// Returns false by default; subclasses override it to report emptiness through the Empty
    /// property.
    /// </summary>
    protected internal virtual bool IsEmpty()
    {
      bool Result = false;
      return Result;
    }

    #region Creation/Destruction

    /// <summary>
    /// The parent is only stored: it gets no link back to this child and does not free it.
    /// </summary>
    public TElWebDAVFilter(TElWebDAVFilter Parent) : base()
    {
      FParent = Parent;
      FName = EmptyString;
    }

    public override void Destroy()
    {
      ReleaseString(ref FName);
      base.Destroy();
    }

    #endregion

    /// <summary>
    /// Throws EElWebDAVError unless a subclass overrides it.
    /// </summary>
    public virtual bool LoadFromXML(TElXMLDOMElement Element)
    {
      throw new EElWebDAVError("Not implemented");
    }

    public virtual void SaveToXML(TElXMLDOMElement Element)
    {
      throw new EElWebDAVError("Not implemented");
    }

    #region Property Accessors

    public TElWebDAVFilter Parent
    {
      get { return FParent; }
      set { FParent = value; }
    }

    public string Name
    {
      get { return FName; }
      set { FName = value; }
    }

    public string FullPath
    {
      get { return GetFullPath(); }
    }

    public bool Empty 
    { 
      get { return IsEmpty(); } 
    }

    #endregion
  }

  /// <summary>
  /// Client-side error type whose constructors pass their arguments unchanged to the matching
  /// EElWebDAVError constructor, so handlers catching EElWebDAVError also catch it.
  /// </summary>
  public class EElWebDAVClientError : EElWebDAVError
  {
    public EElWebDAVClientError(string AMessage) : base(AMessage) { }
    public EElWebDAVClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
    public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
    public EElWebDAVClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
    public EElWebDAVClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

    public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
   
  }
  /// <summary>
  /// WebDAV error type built on ESecureBlackboxError; each constructor forwards message, codes,
  /// inner exception or format parameters unchanged.
  /// </summary>
  public class EElWebDAVError : ESecureBlackboxError
  {
    public EElWebDAVError(string AMessage) : base (AMessage) { }
    public EElWebDAVError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
    public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
    public EElWebDAVError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
    public EElWebDAVError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

    public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
    public EElWebDAVError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

    public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
    public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    public EElWebDAVError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    
  }
  
  /// <summary>
  /// Ordered, owning list of TElWebDAVACE entries that maps to a DAV:acl element, with one DAV:ace
  /// child per entry.
  /// </summary>
  public class TElWebDAVACL : SBBaseClasses.TSBDisposableBase
  {
    private ArrayList FList;
    
    /// <summary>
    /// No range check is made here; an invalid index fails inside the list itself.
    /// </summary>
    private TElWebDAVACE GetACE(int Index)
    {
      TElWebDAVACE Result = FList[Index] as TElWebDAVACE;
      return Result;
    }
    
    private int GetCount()
    {
      int Result = FList.Count;
      return Result;
    }
    
    public TElWebDAVACL()
      : base()
    {
      FList = new ArrayList();
    }
    
    /// <summary>
    /// Frees every entry first, then the list, then the base object.
    /// </summary>
    public override void Destroy()
    {
      int i;

      for (i = 0; i <= FList.Count - 1; i++)
        (FList[i] as TElWebDAVACE).Free();
      object ListObj = FList;
      FreeAndNil(ref ListObj);
      FList = (ArrayList)ListObj;
      base.Destroy();
    }
    
    /// <summary>
    /// The ACL takes ownership of Ace, which Destroy frees; the return value is its index.
    /// </summary>
    public int Add(TElWebDAVACE Ace)
    {
      int Result = FList.Add(Ace);
      return Result;
    }

    /// <summary>
    /// Removes the entry without freeing it, which leaves it to the caller.
    /// </summary>
    public void Remove(int Index)
    {
      FList.RemoveAt(Index);
    }

    /// <summary>
    /// Loads each DAV:ace child of an acl element and appends it to the existing entries; a wrong
    /// local name throws EElWebDAVError.
    /// </summary>
    public void LoadFromXML(TElXMLDOMElement Element)
    {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVACL", "LoadFromXML", "Element: " + Element.InnerXML);

      if (!StringEquals(Element.LocalName, "acl"))
        throw new EElWebDAVError(178177, "Invalid XML structure");

      // The map binds the prefix D to the DAV: namespace for the D:ace selection below.
      TElXMLNamespaceMap ND = new TElXMLNamespaceMap();

      try
      {
        ND.AddNamespace("D", "DAV:");
        TElXMLNodeSet Nodes = Element.SelectNodes("D:ace", ND);

        try
        {
          // With zero matching nodes the loop body never runs and nothing is added.
          for (int i = 0; i != Nodes.Count; i++)
          {
            TElWebDAVACE Ace = new TElWebDAVACE();

            try
            {
              Ace.LoadFromXML(Nodes[i] as TElXMLDOMElement);
            }
            catch
            {
              // A failed ACE is freed before the exception is rethrown because the list does not
              // own it yet; entries already added remain.
              object AceObj = Ace;
              FreeAndNil(ref AceObj);
              throw;
            }

            FList.Add(Ace);
          }
        }
        finally
        {
          // The node set and the namespace map are freed in nested finally blocks on both success
          // and error.
          object NodesObj = Nodes;
          FreeAndNil(ref NodesObj);
        }
      }
      finally
      {
        object NDObj = ND;
        FreeAndNil(ref NDObj);
      }
    }
    
    /// <summary>
    /// Appends one DAV:ace element per entry, in list order, and lets each entry fill its own
    /// element; existing children of Element stay in place.
    /// </summary>
    public void SaveToXML(TElXMLDOMElement Element)
    {
      TElXMLDOMElement Node;
      for (int i = 0; i <= FList.Count - 1; i++)
      {
        Node = Element.OwnerDocument.CreateElementNS("DAV:", "ace");
        Element.AppendChild(Node);
        (FList[i] as TElWebDAVACE).SaveToXML(Node);
      }
      
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVACL", "SaveToXML", "Element: " + Element.InnerXML);
    }

    #region Property Accessors
    public int Count
    {
      get { return GetCount(); }
    }

    [System.Runtime.CompilerServices.IndexerName("ACEs")]
    public TElWebDAVACE this[int Index]
    {
      get { return GetACE(Index); }
    }
    #endregion
    
  }

  /// <summary>
  /// Holds the DAV:acl-restrictions flags plus the required principal, which is either a
  /// pseudo-principal, a list of hrefs or a list of properties.
  /// </summary>
  public class TElWebDAVACLRestrictions : SBBaseClasses.TSBDisposableBase
  {
    private bool FGrantOnly;

    private bool FNoInvert;

    private bool FDenyBeforeGrant;

    /// <summary>
    /// Kind of principal required; Hrefs matters for wptHref and Properties for wptProperty, while
    /// the owner and group forms are written from the type alone.
    /// </summary>
    private TSBPrincipalType FRequiredPrincipal;

    private TElStringList FHrefs;

    private TElWebDAVPropertyInfoList FProperties;
    
    /// <summary>
    /// Starts with no required principal, empty href and property lists, and all flags false.
    /// </summary>
    public TElWebDAVACLRestrictions()
      : base()
    {
      FHrefs = new TElStringList();
      FProperties = new TElWebDAVPropertyInfoList();
      FRequiredPrincipal = TSBPrincipalType.wptNone;
    }
    /// <summary>
    /// Frees both owned lists before the base object.
    /// </summary>
    public override void Destroy()
    {
      object Obj = FProperties;
      FreeAndNil(ref Obj);
      FProperties = (TElWebDAVPropertyInfoList)Obj;
      Obj = FHrefs;
      FreeAndNil(ref Obj);
      FHrefs = (TElStringList)Obj;
      base.Destroy();
    }
    
    /// <summary>
    /// Reads the restrictions element; each flag becomes true exactly when FindElementByName finds
    /// the matching DAV: element.
    /// </summary>
    public void LoadFromXML(TElXMLDOMElement Element)
    {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVACLRestrictions", "LoadFromXML", "Element: " + Element.InnerXML);
      if (!StringEquals(Element.LocalName, "acl-restrictions"))
        throw new EElWebDAVError(178177, "Invalid XML structure");

      FGrantOnly = (SBXMLUtils.__Global.FindElementByName(Element, "grant-only", "DAV:") != null);
      FNoInvert = (SBXMLUtils.__Global.FindElementByName(Element, "no-invert", "DAV:") != null);
      FDenyBeforeGrant = (SBXMLUtils.__Global.FindElementByName(Element, "deny-before-grant", "DAV:") != null);
      TElXMLDOMElement RequiredPrincipal = SBXMLUtils.__Global.FindElementByName(Element, "required-principal", "DAV:");
      // Without a required-principal element the principal type and both lists keep whatever they
      // held before.
      if (RequiredPrincipal == null)
        return;

      // The variable now holds the child element that SingleChildElement returns for
      // required-principal; a null result leads to the exception below.
      RequiredPrincipal = __Global.SingleChildElement(RequiredPrincipal);

      if (RequiredPrincipal == null || !StringEquals(Element.NamespaceURI, "DAV:"))
        throw new EElWebDAVError(178177, "Invalid XML structure");

      // The four pseudo-principals are matched by local name only; any other name falls through to
      // the href and property search.
      FRequiredPrincipal = TSBPrincipalType.wptNone;
      if (StringEquals(RequiredPrincipal.LocalName, "all"))
        FRequiredPrincipal = TSBPrincipalType.wptAll;
      else if (StringEquals(RequiredPrincipal.LocalName, "authenticated"))
        FRequiredPrincipal = TSBPrincipalType.wptAuthenticated;
      else if (StringEquals(RequiredPrincipal.LocalName, "unauthenticated"))
        FRequiredPrincipal = TSBPrincipalType.wptUnauthenticated;
      else if (StringEquals(RequiredPrincipal.LocalName, "self"))
        FRequiredPrincipal = TSBPrincipalType.wptSelf;
      else
      {
        TElXMLNamespaceMap ND = new TElXMLNamespaceMap();
        TElXMLNodeSet Nodes = null;

        try
        {
          TElWebDAVPropertyInfo PropInfo;
          ND.AddNamespace("D", "DAV:");
          // The href search runs from the required-principal element, the parent of the child
          // found above.
          Nodes = RequiredPrincipal.ParentNode.SelectNodes("D:href", ND);
          // Hrefs take precedence, and properties are not examined once at least one DAV:href is
          // found. Example: two hrefs give wptHref with both texts in Hrefs in document order.
          if (Nodes.Count > 0)
          {
            FRequiredPrincipal = TSBPrincipalType.wptHref;
            FHrefs.Clear();
            for (int i = 0; i <= Nodes.Count - 1; i++)
              FHrefs.Add((Nodes[i] as TElXMLDOMElement).TextContent);
          }
          // The type is still wptNone here only when no href was found, so the property search
          // runs only in that case.
          if (FRequiredPrincipal != TSBPrincipalType.wptNone)
            return;

          Nodes = RequiredPrincipal.ParentNode.SelectNodes("D:property", ND);
          if (Nodes.Count > 0)
          {
            FRequiredPrincipal = TSBPrincipalType.wptProperty;
            FProperties.Clear();
            for (int i = 0; i <= Nodes.Count - 1; i++)
            {
              // The property info records the namespace and local name of the element inside each
              // DAV:property node, with an empty value.
              TElXMLDOMElement PropEl = __Global.SingleChildElement(Nodes[i]);
              // A property node without a single child element makes the whole load fail.
              if (PropEl == null)
                throw new EElWebDAVError(178177, "Invalid XML structure");
              PropInfo = new TElWebDAVPropertyInfo(PropEl.NamespaceURI, PropEl.LocalName, "");
              FProperties.Add(PropInfo);
            }
            // A single DAV:group or DAV:owner property collapses to its own type, e.g. one
            // property holding DAV:owner yields wptPropertyOwner, while owner plus another
            // property stays wptProperty; with neither hrefs nor properties the type stays
            // wptNone.
            if (Nodes.Count == 1 && StringEquals(FProperties[0].NS, "DAV:"))
            {
              if (StringEquals(FProperties[0].Name, "group"))
                FRequiredPrincipal = TSBPrincipalType.wptPropertyGroup;
              else if (StringEquals(FProperties[0].Name, "owner"))
                FRequiredPrincipal = TSBPrincipalType.wptPropertyOwner;
            }
          }
        }
        finally
        {
          // Cleanup runs whether the search returns early, finishes or throws.
          object NodesObj = Nodes;
          FreeAndNil(ref NodesObj);
          object NDObj = ND;
          FreeAndNil(ref NDObj);
        }
      }
    }
    
    /// <summary>
    /// Writes the flags and the required principal as DAV: child elements of Element, in the shapes
    /// LoadFromXML reads.
    /// </summary>
    public void SaveToXML(TElXMLDOMElement Element)
    {
      TElXMLDOMDocument Doc;
      TElXMLDOMElement Node = null;

      Doc = Element.OwnerDocument;

      if (FGrantOnly)
      {
        Node = Doc.CreateElementNS("DAV:", "grant-only");
        Element.AppendChild(Node);
      }
      if (FNoInvert)
      {
        Node = Doc.CreateElementNS("DAV:", "no-invert");
        Element.AppendChild(Node);
      }
      if (FDenyBeforeGrant)
      {
        Node = Doc.CreateElementNS("DAV:", "deny-before-grant");
        Element.AppendChild(Node);
      }
      // The required-principal element is created for every type except wptNone, so Node is
      // non-null in every switch case that appends to it.
      if (FRequiredPrincipal != TSBPrincipalType.wptNone)
      {
        Node = Doc.CreateElementNS("DAV:", "required-principal");
        Element.AppendChild(Node);
      }
      switch (FRequiredPrincipal)
      {
        case TSBPrincipalType.wptNone: break;
        case TSBPrincipalType.wptAll:
          TElXMLDOMElement AllNode = Doc.CreateElementNS("DAV:", "all");
          Node.AppendChild(AllNode);
          break;
        case TSBPrincipalType.wptAuthenticated:
          TElXMLDOMElement AuthenticatedNode = Doc.CreateElementNS("DAV:", "authenticated");
          Node.AppendChild(AuthenticatedNode);
          break;
        case TSBPrincipalType.wptUnauthenticated:
          TElXMLDOMElement UnauthenticatedNode = Doc.CreateElementNS("DAV:", "unauthenticated");
          Node.AppendChild(UnauthenticatedNode);
          break;
        case TSBPrincipalType.wptSelf:
          TElXMLDOMElement SelfNode = Doc.CreateElementNS("DAV:", "self");
          Node.AppendChild(SelfNode);
          break;
        // Owner and group are written as a fixed DAV:property wrapper; the Properties list is not
        // consulted for them.
        case TSBPrincipalType.wptPropertyOwner:
          TElXMLDOMElement OwnerPropNode = Doc.CreateElementNS("DAV:", "property");
          Node.AppendChild(OwnerPropNode);
          TElXMLDOMElement OwnerNode = Doc.CreateElementNS("DAV:", "owner");
          OwnerPropNode.AppendChild(OwnerNode);
          break;
        case TSBPrincipalType.wptPropertyGroup:
          TElXMLDOMElement GroupPropNode = Doc.CreateElementNS("DAV:", "property");
          Node.AppendChild(GroupPropNode);
          TElXMLDOMElement GroupNode = Doc.CreateElementNS("DAV:", "group");
          GroupPropNode.AppendChild(GroupNode);
          break;
        // Each stored href becomes a DAV:href child, and an empty Hrefs list leaves
        // required-principal without children.
        case TSBPrincipalType.wptHref:
          for (int i = 0; i <= FHrefs.Count - 1; i++)
          {
            TElXMLDOMElement HrefNode = Doc.CreateElementNS("DAV:", "href");
            HrefNode.TextContent = FHrefs[i];
            Node.AppendChild(HrefNode);
          }
          break;
        // Each property info becomes a DAV:property element holding an empty element with the
        // recorded namespace and local name.
        case TSBPrincipalType.wptProperty:
          TElXMLDOMElement PropNode;
          TElXMLDOMElement PropInnerNode;
          for (int i = 0; i <= FProperties.Count - 1; i++)
          {
            PropNode = Doc.CreateElementNS("DAV:", "property");
            Node.AppendChild(PropNode);
            PropInnerNode = Doc.CreateElementNS(FProperties[i].NS, FProperties[i].Name);
            PropNode.AppendChild(PropInnerNode);
          }
          break;
      }

      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "DAVCommon", "SBWebDAVCommon", "TElWebDAVACLRestrictions", "SaveToXML", "Element: " + Element.InnerXML);
    }

    #region Property Accessors

    public bool GrantOnly
    {
      get { return FGrantOnly; }
      set { FGrantOnly = value; }
    }

    public bool NoInvert
    {
      get { return FNoInvert; }
      set { FNoInvert = value; }
    }

    public bool DenyBeforeGrant
    {
      get { return FDenyBeforeGrant; }
      set { FDenyBeforeGrant = value; }
    }

    /// <summary>
    /// Setting this leaves Hrefs and Properties unchanged; SaveToXML uses those lists only for
    /// wptHref and wptProperty.
    /// </summary>
    public TSBPrincipalType RequiredPrincipal
    {
      get { return FRequiredPrincipal; }
      set { FRequiredPrincipal = value; }
    }

    /// <summary>
    /// Returns the owned list itself, so callers edit its contents in place.
    /// </summary>
    public TElStringList Hrefs
    {
      get { return FHrefs; }
    }

    public TElWebDAVPropertyInfoList Properties
    {
      get { return FProperties; }
    }

    #endregion
  }

  
}
