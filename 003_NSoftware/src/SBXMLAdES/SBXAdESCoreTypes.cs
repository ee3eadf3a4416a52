/*
 * Provides the building blocks for XAdES signature properties: owning lists of commitment type
 * indications and of generic XML values, a generic element that carries a DOM node (with a
 * claimed-role subclass), and a static helper class of form, version and encoding constants. The
 * lists own their items, freeing them on Delete, Clear and Destroy, and Assign refills them with
 * the objects returned by each source item's Clone. The generic element keeps a deep copy of the
 * XML it loads. On save it writes either that node's children under a new element or the node
 * itself, depending on whether it has a name. The static helpers convert between namespace URIs,
 * version codes and form codes, load a timestamp into the class matching a version, and parse
 * timestamp tokens or full timestamp replies.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBLists;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBASN1Tree;
using SBTSPClient;

namespace SBXMLAdES
{
  /// <summary>
  /// Owning list of commitment type indications backed by an untyped ArrayList. Every item is freed
  /// by Delete, Clear or Destroy, so a caller must not free an item after passing it to Add or
  /// Insert.
  /// </summary>
  public class TElXMLCommitmentTypeIndicationList : TSBDisposableBase
  {
    protected ArrayList FCommitmentTypeIndications;

    protected int GetCount()
    {
      unchecked
      {
        int Result;
        Result = FCommitmentTypeIndications.Count;
        
        return Result;
      }
    }

    /// <summary>
    /// Index must satisfy 0 &lt;= Index &lt; Count. For example, with 3 items, index 3 or -1 throws
    /// EElXMLAdESError with the index in its message.
    /// </summary>
    protected TElXMLCommitmentTypeIndication GetCommitmentTypeIndication(int Index)
    {
      unchecked
      {
        TElXMLCommitmentTypeIndication Result;
        if (Index >= 0 && Index < Count)
          Result = FCommitmentTypeIndications[Index] as TElXMLCommitmentTypeIndication;
        else
          throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        
        return Result;
      }
    }

    public TElXMLCommitmentTypeIndicationList()
    : base()
    {
      unchecked
      {
        FCommitmentTypeIndications = new ArrayList();
      }
    }


    /// <summary>
    /// Clear frees each item first. FreeAndNil then releases the ArrayList and leaves the field
    /// null, so the list cannot be used after Destroy.
    /// </summary>
    public override void Destroy()
    {
      unchecked
      {
        Clear();
        
        object
        ListRef = FCommitmentTypeIndications;
        SBUtils.__Global.FreeAndNil(
          ref ListRef);
        FCommitmentTypeIndications = (ArrayList) ListRef;
        
        base.Destroy();
      }
    }

    /// <summary>
    /// Frees the current items, then appends a clone of each source item through Add.
    /// </summary>
    public void Assign(TElXMLCommitmentTypeIndicationList Source)
    {
      unchecked
      {
        Clear();
        int I;
        int LastIndex;
        
        // LastIndex is -1 for an empty source, so the guard skips the do-while loop and the list
        // stays empty.
        LastIndex = Source.Count - 1;
        I = 0;
        
        if (I <= LastIndex)
          do
          {
            Add(
              (TElXMLCommitmentTypeIndication) (Source.FCommitmentTypeIndications[I] as TElXMLCommitmentTypeIndication).Clone());
            
            I++;
          }
          while(I != LastIndex + 1);
          
      }
    }

    /// <summary>
    /// A null argument is not stored and is reported as -1. Otherwise the result is the new item's
    /// position, for example 0 for the first item.
    /// </summary>
    public int Add(TElXMLCommitmentTypeIndication ACommitmentTypeIndication)
    {
      unchecked
      {
        int Result;
        if (ACommitmentTypeIndication != null)
          Result = FCommitmentTypeIndications.Add(ACommitmentTypeIndication);
        else
          Result = -1;
        
        return Result;
      }
    }

    /// <summary>
    /// ArrayList.Insert accepts indexes from 0 to Count inclusive, so inserting at Count appends.
    /// The list takes ownership of the inserted item.
    /// </summary>
    public void Insert(int Index, TElXMLCommitmentTypeIndication ACommitmentTypeIndication)
    {
      unchecked
      {
        FCommitmentTypeIndications.Insert(Index, ACommitmentTypeIndication);
      }
    }

    /// <summary>
    /// The item is freed before its slot is removed, so any reference to it held elsewhere becomes
    /// invalid. Out-of-range indexes throw the same error as the indexer.
    /// </summary>
    public void Delete(int Index)
    {
      unchecked
      {
        if (Index >= 0 && Index < Count)
        {
          (FCommitmentTypeIndications[Index] as TElXMLCommitmentTypeIndication).Free();
          ((FCommitmentTypeIndications as ArrayList)).RemoveAt(Index);
        }
        else
          throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        
      }
    }

    public void Clear()
    {
      unchecked
      {
        int I;
        int LastIndex;
        
        LastIndex = FCommitmentTypeIndications.Count - 1;
        I = 0;
        
        if (I <= LastIndex)
          do
          {
            (FCommitmentTypeIndications[I] as TElXMLCommitmentTypeIndication).Free();
            // The slot is nulled right after freeing, so the list never exposes a freed object
            // before the final Clear empties it.
            FCommitmentTypeIndications[I] = null;
            
            I++;
          }
          while(I != LastIndex + 1);
          
        
        FCommitmentTypeIndications.Clear();
      }
    }

    public int Count
    {
      get
      {
        unchecked
        {
          int Result;
          Result = GetCount();
          
          return Result;
        }
      }
    }
    /// <summary>
    /// IndexerName exposes the read-only indexer as CommitmentTypeIndication to languages that see
    /// it as a named property. Bounds are checked by GetCommitmentTypeIndication.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CommitmentTypeIndication")]
    public TElXMLCommitmentTypeIndication this[int Index]
    {
      get
      {
        unchecked
        {
          TElXMLCommitmentTypeIndication Result;
          Result = GetCommitmentTypeIndication(Index);
          
          return Result;
        }
      }

    }
  }

  /// <summary>
  /// Claimed-roles list that adds creation of a role from plain text on top of the generic owning
  /// list.
  /// </summary>
  public class TElXMLClaimedRolesList : TElXMLAnyTypeList
  {
    /// <summary>
    /// Wraps Text in a placeholder element named temp, created in OwnerDocument. A role saved under
    /// its name, ClaimedRole by default, copies only the children of that element, so the
    /// placeholder name does not appear in the output. Returns the position from Add.
    /// </summary>
    public int AddText(short AVersion, TElXMLDOMDocument OwnerDocument, string Text)
    {
      unchecked
      {
        int Result;
        TElXMLClaimedRole TempItem;
        
        TempItem = new TElXMLClaimedRole(AVersion);
        TempItem.Value = OwnerDocument.CreateElement("temp");
        (TempItem.Value as TElXMLDOMElement).TextContent = Text;
        Result = Add(TempItem);
        
        return Result;
      }
    }
  }

  /// <summary>
  /// Owning list of TElXMLAnyType values with the same rules as the commitment list: bounds-checked
  /// reads, null skipped by Add, and items freed on Delete, Clear and Destroy.
  /// </summary>
  public class TElXMLAnyTypeList : TSBDisposableBase
  {
    protected ArrayList FItems;

    protected int GetCount()
    {
      unchecked
      {
        int Result;
        Result = FItems.Count;
        
        return Result;
      }
    }

    protected TElXMLAnyType GetItem(int Index)
    {
      unchecked
      {
        TElXMLAnyType Result;
        if (Index >= 0 && Index < Count)
          Result = FItems[Index] as TElXMLAnyType;
        else
          throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        
        return Result;
      }
    }

    public TElXMLAnyTypeList()
    : base()
    {
      unchecked
      {
        FItems = new ArrayList();
      }
    }


    public override void Destroy()
    {
      unchecked
      {
        Clear();
        
        object
        ListRef = FItems;
        SBUtils.__Global.FreeAndNil(
          ref ListRef);
        FItems = (ArrayList) ListRef;
        
        base.Destroy();
      }
    }

    /// <summary>
    /// Clears this list, then appends the result of Clone for each source item straight to FItems,
    /// bypassing the null check in Add. An empty source leaves the list empty.
    /// </summary>
    public void Assign(TElXMLAnyTypeList Source, short AVersion)
    {
      unchecked
      {
        Clear();
        int I;
        int LastIndex;
        
        LastIndex = Source.FItems.Count - 1;
        I = 0;
        
        if (I <= LastIndex)
          do
          {
            FItems.Add((Source.FItems[I] as TElXMLAnyType).Clone());
            
            I++;
          }
          while(I != LastIndex + 1);
          
      }
    }

    /// <summary>
    /// Null is not stored and yields -1. Any other item is appended and its index returned.
    /// </summary>
    public int Add(TElXMLAnyType AItem)
    {
      unchecked
      {
        int Result;
        if (AItem != null)
          Result = FItems.Add(AItem);
        else
          Result = -1;
        
        return Result;
      }
    }

    /// <summary>
    /// Index may range from 0 to Count inclusive, as ArrayList.Insert allows. The list takes
    /// ownership of AItem.
    /// </summary>
    public void Insert(int Index, TElXMLAnyType AItem)
    {
      unchecked
      {
        FItems.Insert(Index, AItem);
      }
    }

    /// <summary>
    /// Frees the item and then removes its slot. An index outside 0..Count-1 throws
    /// EElXMLAdESError.
    /// </summary>
    public void Delete(int Index)
    {
      unchecked
      {
        if (Index >= 0 && Index < Count)
        {
          (FItems[Index] as TElXMLAnyType).Free();
          ((FItems as ArrayList)).RemoveAt(Index);
        }
        else
          throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        
      }
    }

    /// <summary>
    /// Frees every item and nulls its slot before emptying the ArrayList, so the list ends with
    /// Count 0.
    /// </summary>
    public void Clear()
    {
      unchecked
      {
        int I;
        int LastIndex;
        
        LastIndex = FItems.Count - 1;
        I = 0;
        
        if (I <= LastIndex)
          do
          {
            (FItems[I] as TElXMLAnyType).Free();
            FItems[I] = null;
            
            I++;
          }
          while(I != LastIndex + 1);
          
        
        FItems.Clear();
      }
    }

    public int Count
    {
      get
      {
        unchecked
        {
          int Result;
          Result = GetCount();
          
          return Result;
        }
      }
    }

    /// <summary>
    /// Read-only access, bounds-checked by GetItem.
    /// </summary>
    public TElXMLAnyType this[int Index]
    {
      get
      {
        unchecked
        {
          TElXMLAnyType Result;
          Result = GetItem(Index);
          
          return Result;
        }
      }

    }
  }

  /// <summary>
  /// Claimed role: a TElXMLAnyType whose default element name is ClaimedRole and whose metaclass
  /// creates TElXMLClaimedRole objects.
  /// </summary>
  public class TElXMLClaimedRole : TElXMLAnyType
  {
    /// <summary>
    /// Factory object that creates instances and reports the concrete type for code holding only a
    /// metaclass reference. A single shared Instance is built by the static constructor.
    /// </summary>
    public new class MetaClass : TElXMLAnyType.MetaClass
    {
      protected MetaClass()
      : base()
      {}

      static MetaClass()
      {
        Instance = new TElXMLClaimedRole.MetaClass();
      }

      
      public static readonly TElXMLClaimedRole.MetaClass Instance;
      public override System.Type ActualType()
      {
        unchecked
        {
          System.Type Result;
          Result = typeof(TElXMLClaimedRole);
          
          return Result;
        }
      }

      public object @new(short AVersion)
      {
        unchecked
        {
          object Result;
          Result = new TElXMLClaimedRole(AVersion);
          
          return Result;
        }
      }

      public object @new(short AVersion, string AName)
      {
        unchecked
        {
          object Result;
          Result = new TElXMLClaimedRole(AVersion, AName);
          
          return Result;
        }
      }

      public override object @new(short AVersion, string AName, bool SupportedV141)
      {
        unchecked
        {
          object Result;
          Result = new TElXMLClaimedRole(AVersion, AName, SupportedV141);
          
          return Result;
        }
      }
    }

    /// <summary>
    /// Returns a new ClaimedRole that carries only the version and uses the default name.
    /// </summary>
    protected override TElXMLAdESElement CreateInstance(short AVersion)
    {
      unchecked
      {
        TElXMLAdESElement Result;
        Result = new TElXMLClaimedRole(AVersion);
        
        return Result;
      }
    }

    /// <summary>
    /// Uses the default name ClaimedRole with SupportedV141 false.
    /// </summary>
    public TElXMLClaimedRole(short AVersion)
    : this(AVersion, "ClaimedRole", false)
    {}

    public TElXMLClaimedRole(short AVersion, string AName)
    : this(AVersion, AName, false)
    {}

    public TElXMLClaimedRole(short AVersion, string AName, bool SupportedV141)
    : base(AVersion, AName, SupportedV141)
    {}


    /// <summary>
    /// Returns the shared ClaimedRole metaclass, so factory calls made through it create
    /// ClaimedRole objects rather than plain TElXMLAnyType ones.
    /// </summary>
    public override TElXMLAdESElement.MetaClass GetMetaClass()
    {
      unchecked
      {
        TElXMLAdESElement.MetaClass Result;
        Result = TElXMLClaimedRole.MetaClass.Instance;
        
        return Result;
      }
    }
  }

  /// <summary>
  /// Generic XAdES element whose content is an arbitrary DOM node that it owns. The node is freed
  /// by Clear, Destroy and Assign, and when it is replaced through Value.
  /// </summary>
  public class TElXMLAnyType : TElXMLAdESElement
  {
    /// <summary>
    /// Owned DOM node. After LoadFromXML it is a deep copy of the whole loaded element, including
    /// the element itself, not only its children.
    /// </summary>
    protected TElXMLDOMNode FValue;

    public new class MetaClass : TElXMLAdESElement.MetaClass
    {
      protected MetaClass()
      : base()
      {}

      static MetaClass()
      {
        Instance = new TElXMLAnyType.MetaClass();
      }

      
      public static readonly TElXMLAnyType.MetaClass Instance;
      public override System.Type ActualType()
      {
        unchecked
        {
          System.Type Result;
          Result = typeof(TElXMLAnyType);
          
          return Result;
        }
      }

      public override object @new(short AVersion)
      {
        unchecked
        {
          object Result;
          Result = new TElXMLAnyType(AVersion);
          
          return Result;
        }
      }

      public override object @new(short AVersion, string AName)
      {
        unchecked
        {
          object Result;
          Result = new TElXMLAnyType(AVersion, AName);
          
          return Result;
        }
      }

      public override object @new(short AVersion, string AName, bool SupportedV141)
      {
        unchecked
        {
          object Result;
          Result = new TElXMLAnyType(AVersion, AName, SupportedV141);
          
          return Result;
        }
      }
    }

    protected override TElXMLAdESElement CreateInstance(short AVersion)
    {
      unchecked
      {
        TElXMLAdESElement Result;
        Result = new TElXMLAnyType(AVersion);
        
        return Result;
      }
    }

    /// <summary>
    /// Frees the current node before storing the new one, so the element takes ownership of the
    /// assigned node and the previous node must not be used afterwards.
    /// </summary>
    protected void SetValue(TElXMLDOMNode Value)
    {
      unchecked
      {
        object
        ValueRef = this.FValue;
        SBUtils.__Global.FreeAndNil(
          ref ValueRef);
        this.FValue = (ValueRef as TElXMLDOMNode);
        this.FValue = Value;
      }
    }

    /// <summary>
    /// Gives subclasses the base class's SaveToXML result, skipping this class's override that
    /// copies the value's children.
    /// </summary>
    protected TElXMLDOMElement ParentSaveToXML(TElXMLDOMDocument Document,
    TElXMLCustomFormatter Formatter)
    {
      unchecked
      {
        TElXMLDOMElement
        Result;
        Result = base.SaveToXML(Document, Formatter);
        
        return (TElXMLDOMElement) Result;
      }
    }

    public override void Destroy()
    {
      unchecked
      {
        object
        ValueRef = FValue;
        SBUtils.__Global.FreeAndNil(
          ref ValueRef);
        FValue = (ValueRef as TElXMLDOMNode);
        
        base.Destroy();
      }
    }

    /// <summary>
    /// Only TElXMLAnyType sources are accepted; any other source throws an invalid type cast error
    /// before anything changes. The own node is freed and replaced by a deep clone of the source's
    /// node, or left null if the source has none.
    /// </summary>
    public override void Assign(TElXMLAdESElement Source)
    {
      unchecked
      {
        if (!(Source is TElXMLAnyType))
          throw new EElXMLAdESError(726275, __Global.SXMLInvalidTypeCast);
        
        base.Assign(Source);
        
        object
        ValueRef = FValue;
        SBUtils.__Global.FreeAndNil(
          ref ValueRef);
        FValue = (ValueRef as TElXMLDOMNode);
        
        if ((Source as TElXMLAnyType).FValue != null)
          FValue = (Source as TElXMLAnyType).FValue.CloneNode(true);
        
      }
    }

    /// <summary>
    /// After the base reset, frees the node so that IsEmpty then reports true.
    /// </summary>
    public override void Clear()
    {
      unchecked
      {
        base.Clear();
        
        object
        ValueRef = FValue;
        SBUtils.__Global.FreeAndNil(
          ref ValueRef);
        FValue = (ValueRef as TElXMLDOMNode);
      }
    }

    /// <summary>
    /// Emptiness depends only on the node, not on the name or on any base-class state.
    /// </summary>
    public override bool IsEmpty()
    {
      unchecked
      {
        bool Result;
        Result = FValue == null;
        
        return Result;
      }
    }

    /// <summary>
    /// Stores a deep clone of the whole element rather than keeping a reference into the caller's
    /// tree.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
      unchecked
      {
        base.LoadFromXML(Element);
        
        this.FValue = Element.CloneNode(true);
      }
    }

    /// <summary>
    /// Produces one of two output shapes. With a non-empty name, the base class builds the element
    /// and deep clones of the node's children are appended, so a stored temp element holding text
    /// yields an element with that text. With no name, the stored node itself is cloned into
    /// Document, returned, and recorded in FXMLElement.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document,
    TElXMLCustomFormatter Formatter)
    {
      unchecked
      {
        TElXMLDOMElement
        Result;
        if (Document == null)
          throw new EElXMLAdESError(725002, "No XML document available.");
        
        // A null FName is treated the same as an empty one.
        if (((FName as string) == null ? 0 : (FName as string).Length) > 0)
        {
          Result = base.SaveToXML(Document, Formatter);
          TElXMLDOMNode NextNode;
          if (this.FValue != null)
            for (NextNode = this.FValue.FirstChild; NextNode != null; NextNode = (TElXMLDOMNode) NextNode.NextSibling)
              Result.AppendChild(NextNode.CloneNode(true, Document));
          
        }
        else
        {
          // Result is null when there is no node, or when the clone is not an element, because the
          // as cast then yields null.
          Result = this.FValue != null ? (this.FValue.CloneNode(true, Document) as TElXMLDOMElement) : null;
          this.FXMLElement = Result;
        }
        
        return (TElXMLDOMElement) Result;
      }
    }

    /// <summary>
    /// The getter returns the owned node itself. The setter hands ownership to this element through
    /// SetValue.
    /// </summary>
    public TElXMLDOMNode Value
    {
      get
      {
        unchecked
        {
          TElXMLDOMNode Result;
          Result = FValue;
          
          return Result;
        }
      }

      set
      {
        unchecked
        {
          SetValue(value);
        }
      }

    }

    public override TElXMLAdESElement.MetaClass GetMetaClass()
    {
      unchecked
      {
        TElXMLAdESElement.MetaClass Result;
        Result = TElXMLAnyType.MetaClass.Instance;
        
        return Result;
      }
    }

    public TElXMLAnyType(short AVersion)
    : base(AVersion)
    {}

    public TElXMLAnyType(short AVersion, string AName)
    : base(AVersion, AName)
    {}

    public TElXMLAnyType(short AVersion, string AName, bool SupportedV141)
    : base(AVersion, AName, SupportedV141)
    {}


  }

  /// <summary>
  /// Static constants and helpers shared by the XAdES classes.
  /// </summary>
  public class __Global
  {
    /// <summary>
    /// Form codes 1 to 8 are the standard forms and 9 to 16 the extended forms. Comparisons map
    /// both families onto the extended codes. The form and version codes overlap numerically (XAdES
    /// and XAdES_v1_1_1 are both 1), so a value's meaning depends on which group it is passed as.
    /// </summary>
    public const short XAdES = 1;
    public const short XAdES_BES = 2;
    public const short XAdES_EPES = 3;
    public const short XAdES_T = 4;
    public const short XAdES_C = 5;
    public const short XAdES_X = 6;
    public const short XAdES_X_L = 7;
    public const short XAdES_A = 8;
    public const short XAdES_E_BES = 9;
    public const short XAdES_E_EPES = 10;
    public const short XAdES_E_T = 11;
    public const short XAdES_E_C = 12;
    public const short XAdES_E_X = 13;
    public const short XAdES_E_X_Long = 14;
    public const short XAdES_E_X_L = 15;
    public const short XAdES_E_A = 16;
    /// <summary>
    /// Version codes 1 to 4. GetXAdESNamespaceURI and GetXAdESVersion convert between these codes
    /// and namespace URIs.
    /// </summary>
    public const short XAdES_v1_1_1 = 1;
    public const short XAdES_v1_2_2 = 2;
    public const short XAdES_v1_3_2 = 3;
    public const short XAdES_v1_4_1 = 4;
    public const short xqtNone = 1;
    public const short xqtOIDAsURN = 2;
    public const short xqtOIDAsURI = 3;
    public const short xemDER = 1;
    public const short xemCER = 2;
    public const short xemBER = 3;
    public const short xemPER = 4;
    public const short xemXER = 5;
    public const short xrtByName = 1;
    public const short xrtByKey = 2;
    public const short xrttBoth = 0;
    public const short xrttRefsOnly = 1;
    public const short xrttSigAndRefs = 2;
    public const short xrttNone = 3;
    public const System.Int32 pqtAnyType = 0;
    public const System.Int32 pqtSigPolicyURI = 1;
    public const System.Int32 pqtSigPolicyUserNotice = 2;
    /// <summary>
    /// Encoding identifier URIs in the v1.2.2 namespace, one for each ASN.1 encoding listed among
    /// the xem codes.
    /// </summary>
    public const string xmlPKIDataEncodingDER = "http://uri.etsi.org/01903/v1.2.2#DER";
    public const string xmlPKIDataEncodingBER = "http://uri.etsi.org/01903/v1.2.2#BER";
    public const string xmlPKIDataEncodingCER = "http://uri.etsi.org/01903/v1.2.2#CER";
    public const string xmlPKIDataEncodingPER = "http://uri.etsi.org/01903/v1.2.2#PER";
    public const string xmlPKIDataEncodingXER = "http://uri.etsi.org/01903/v1.2.2#XER";
    /// <summary>
    /// Commitment type identifier URIs in the v1.2.2 namespace.
    /// </summary>
    public const string xmlCTIProofOfOrigin = "http://uri.etsi.org/01903/v1.2.2#ProofOfOrigin";
    public const string xmlCTIProofOfReceipt = "http://uri.etsi.org/01903/v1.2.2#ProofOfReceipt";
    public const string xmlCTIProofOfDelivery = "http://uri.etsi.org/01903/v1.2.2#ProofOfDelivery";
    public const string xmlCTIProofOfSender = "http://uri.etsi.org/01903/v1.2.2#ProofOfSender";
    public const string xmlCTIProofOfApproval = "http://uri.etsi.org/01903/v1.2.2#ProofOfApproval";
    public const string xmlCTIProofOfCreation = "http://uri.etsi.org/01903/v1.2.2#ProofOfCreation";


    /// <summary>
    /// Uses exact, case-sensitive string comparison. Any other string, including null, yields
    /// v1.1.1 rather than an error.
    /// </summary>
    public static short GetXAdESVersion(string NamespaceURI)
    {
      unchecked
      {
        short Result;
        if (NamespaceURI == "http://uri.etsi.org/01903/v1.1.1#")
          Result = XAdES_v1_1_1;
        else if (NamespaceURI == "http://uri.etsi.org/01903/v1.2.2#")
          Result = XAdES_v1_2_2;
        else if (NamespaceURI == "http://uri.etsi.org/01903/v1.3.2#")
          Result = XAdES_v1_3_2;
        else if (NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")
          Result = XAdES_v1_4_1;
        else
          Result = XAdES_v1_1_1;
        
        return Result;
      }
    }

    /// <summary>
    /// Passes SupportedV141 as true, so version 4 maps to the v1.4.1 namespace.
    /// </summary>
    public static string GetXAdESNamespaceURI(short Version)
    {
      unchecked
      {
        string Result;
        Result = GetXAdESNamespaceURI(Version, true);
        
        return Result;
      }
    }

    /// <summary>
    /// Version 4 maps to the v1.3.2 namespace when SupportedV141 is false. Unknown versions fall
    /// back to v1.1.1, as in GetXAdESVersion.
    /// </summary>
    public static string GetXAdESNamespaceURI(short Version, bool SupportedV141)
    {
      unchecked
      {
        string Result;
        switch (Version)
        {
          case 2:
            {
              Result = "http://uri.etsi.org/01903/v1.2.2#";
              break;
            }

          case 3:
            {
              Result = "http://uri.etsi.org/01903/v1.3.2#";
              break;
            }

          case 4:
            {
              if (SupportedV141)
                Result = "http://uri.etsi.org/01903/v1.4.1#";
              else
                Result = "http://uri.etsi.org/01903/v1.3.2#";
              
              break;
            }

          case 1:
            {
              Result = "http://uri.etsi.org/01903/v1.1.1#";
              break;
            }

          default:
            {
              Result = "http://uri.etsi.org/01903/v1.1.1#";
              break;
            }

        }
        
        return Result;
      }
    }

    /// <summary>
    /// Versions 3 and 4 share the unversioned SignedProperties type, while versions 1 and 2 use a
    /// type inside their own namespace. Unknown versions get the v1.1.1 type.
    /// </summary>
    public static string GetXAdESReferenceType(short Version)
    {
      unchecked
      {
        string Result;
        switch (Version)
        {
          case 2:
            {
              Result = "http://uri.etsi.org/01903/v1.2.2#SignedProperties";
              break;
            }

          case 3:
            {
              Result = "http://uri.etsi.org/01903#SignedProperties";
              break;
            }

          case 4:
            {
              Result = "http://uri.etsi.org/01903#SignedProperties";
              break;
            }

          case 1:
            {
              Result = "http://uri.etsi.org/01903/v1.1.1#SignedProperties";
              break;
            }

          default:
            {
              Result = "http://uri.etsi.org/01903/v1.1.1#SignedProperties";
              break;
            }

        }
        
        return Result;
      }
    }

    /// <summary>
    /// Codes outside 1 to 4 yield Unknown.
    /// </summary>
    public static string XAdESVersionToString(short XAdESVersion)
    {
      unchecked
      {
        string Result;
        if (XAdESVersion == XAdES_v1_1_1)
          Result = "1.1.1";
        else if (XAdESVersion == XAdES_v1_2_2)
          Result = "1.2.2";
        else if (XAdESVersion == XAdES_v1_3_2)
          Result = "1.3.2";
        else if (XAdESVersion == XAdES_v1_4_1)
          Result = "1.4.1";
        else
          Result = "Unknown";
        
        return Result;
      }
    }

    /// <summary>
    /// Codes outside 1 to 16 yield Unknown.
    /// </summary>
    public static string XAdESFormToString(short XAdESForm)
    {
      unchecked
      {
        string Result;
        if (XAdESForm == XAdES)
          Result = "XAdES";
        else if (XAdESForm == XAdES_BES)
          Result = "XAdES-BES";
        else if (XAdESForm == XAdES_EPES)
          Result = "XAdES-EPES";
        else if (XAdESForm == XAdES_T)
          Result = "XAdES-T";
        else if (XAdESForm == XAdES_C)
          Result = "XAdES-C";
        else if (XAdESForm == XAdES_X)
          Result = "XAdES-X";
        else if (XAdESForm == XAdES_X_L)
          Result = "XAdES-X-L";
        else if (XAdESForm == XAdES_A)
          Result = "XAdES-A";
        else if (XAdESForm == XAdES_E_BES)
          Result = "XAdES-E-BES";
        else if (XAdESForm == XAdES_E_EPES)
          Result = "XAdES-E-EPES";
        else if (XAdESForm == XAdES_E_T)
          Result = "XAdES-E-T";
        else if (XAdESForm == XAdES_E_C)
          Result = "XAdES-E-C";
        else if (XAdESForm == XAdES_E_X)
          Result = "XAdES-E-X";
        else if (XAdESForm == XAdES_E_X_Long)
          Result = "XAdES-E-X-Long";
        else if (XAdESForm == XAdES_E_X_L)
          Result = "XAdES-E-X-L";
        else if (XAdESForm == XAdES_E_A)
          Result = "XAdES-E-A";
        else
          Result = "Unknown";
        
        return Result;
      }
    }

    /// <summary>
    /// Both forms are mapped to the extended family first. For example, XAdES_T (4) becomes 11 and
    /// XAdES_E_C stays 12, so XAdESFormGreaterThan(XAdES_E_C, XAdES_T) is true.
    /// </summary>
    public static bool XAdESFormGreaterThan(short XAdESForm, short XAdESForm2)
    {
      unchecked
      {
        bool Result;
        Result = XAdESFormToExtendedForm((short)(XAdESForm)) > XAdESFormToExtendedForm((short)(XAdESForm2));
        
        return Result;
      }
    }

    /// <summary>
    /// The second form is normalised so that X-L in the standard family is met by E-X-Long. For
    /// example, XAdES_X_L (7) becomes 15 and then 14, so a first form of XAdES_E_X_Long (14) passes
    /// because 14 &gt;= 14. A second form of exactly XAdES_E_X_L (15) stays 15, so only E-X-L or
    /// E-A satisfy it.
    /// </summary>
    public static bool XAdESFormGreaterOrEqual(short XAdESForm, short XAdESForm2)
    {
      unchecked
      {
        if (XAdESForm2 != XAdES_E_X_L)
        {
          XAdESForm2 = XAdESFormToExtendedForm((short)(XAdESForm2));
          if (XAdESForm2 == XAdES_E_X_L)
            XAdESForm2 = XAdES_E_X_Long;
          
        }
        
        bool Result;
        Result = XAdESFormToExtendedForm((short)(XAdESForm)) >= (short)((short)(XAdESForm2));
        
        return Result;
      }
    }

    /// <summary>
    /// True only for codes 9 to 16.
    /// </summary>
    public static bool IsExtendedXAdESForm(short XAdESForm)
    {
      unchecked
      {
        bool Result;
        switch (XAdESForm)
        {
          case XAdES_E_BES:
          case XAdES_E_EPES:
          case XAdES_E_T:
          case XAdES_E_C:
          case XAdES_E_X:
          case XAdES_E_X_Long:
          case XAdES_E_X_L:
          case XAdES_E_A:
            {
              Result = true;
              break;
            }

          default:
            {
              Result = false;
              break;
            }

        }
        
        return Result;
      }
    }

    /// <summary>
    /// Plain XAdES (1) maps to E_EPES (10), the same as EPES. Codes that are already extended, or
    /// unknown, are returned unchanged.
    /// </summary>
    public static short XAdESFormToExtendedForm(short XAdESForm)
    {
      unchecked
      {
        short Result;
        if (XAdESForm == XAdES)
          Result = XAdES_E_EPES;
        else if (XAdESForm == XAdES_BES)
          Result = XAdES_E_BES;
        else if (XAdESForm == XAdES_EPES)
          Result = XAdES_E_EPES;
        else if (XAdESForm == XAdES_T)
          Result = XAdES_E_T;
        else if (XAdESForm == XAdES_C)
          Result = XAdES_E_C;
        else if (XAdESForm == XAdES_X)
          Result = XAdES_E_X;
        else if (XAdESForm == XAdES_X_L)
          Result = XAdES_E_X_L;
        else if (XAdESForm == XAdES_A)
          Result = XAdES_E_A;
        else
          Result = XAdESForm;
        
        return Result;
      }
    }

    /// <summary>
    /// Both E_X_Long and E_X_L map to X_L, while XAdESFormToExtendedForm maps X_L only to E_X_L.
    /// The two functions are therefore not exact inverses. Likewise, XAdES (1) goes to E_EPES and
    /// comes back as EPES.
    /// </summary>
    public static short XAdESFormToStandardForm(short XAdESForm)
    {
      unchecked
      {
        short Result;
        if (XAdESForm == XAdES_E_BES)
          Result = XAdES_BES;
        else if (XAdESForm == XAdES_E_EPES)
          Result = XAdES_EPES;
        else if (XAdESForm == XAdES_E_T)
          Result = XAdES_T;
        else if (XAdESForm == XAdES_E_C)
          Result = XAdES_C;
        else if (XAdESForm == XAdES_E_X)
          Result = XAdES_X;
        else if (XAdESForm == XAdES_E_X_Long)
          Result = XAdES_X_L;
        else if (XAdESForm == XAdES_E_X_L)
          Result = XAdES_X_L;
        else if (XAdESForm == XAdES_E_A)
          Result = XAdES_A;
        else
          Result = XAdESForm;
        
        return Result;
      }
    }

    /// <summary>
    /// Returns a prefix per known namespace; unrecognised namespaces get the unversioned prefix
    /// xades.
    /// </summary>
    internal static string GetXAdESVersionedPrefix(string NamespaceURI)
    {
      unchecked
      {
        string Result;
        if (NamespaceURI == "http://uri.etsi.org/01903/v1.1.1#")
          Result = "xades_v111";
        else if (NamespaceURI == "http://uri.etsi.org/01903/v1.2.2#")
          Result = "xades_v122";
        else if (NamespaceURI == "http://uri.etsi.org/01903/v1.3.2#")
          Result = "xades_v132";
        else if (NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")
          Result = "xades_v141";
        else
          Result = "xades";
        
        return Result;
      }
    }

    internal const string SXMLInvalidTypeCast = "Invalid type cast";
    public const string SXMLUnsupportedXAdESForm = "XAdES form not supported by this XAdES version.";
    internal const string SXMLUnsupportedProperty = "Property not supported in specified XAdES version.";
    internal const string SXMLUnsupportedXAdESVersion = "XAdES version not supported.";
    internal const string SXMLUnsupportedQualifierType = "Qualifier type not supported.";
    internal const string SXMLUnsupportedEncodingMethod = "ASN.1 data encoding method not supported.";
    internal const string SXMLIncludeNoContext = "Include require context.";
    internal const string SXMLIncludeBadContext = "Include has a wrong context.";
    internal const string SXMLNoTSPClientAvailable = "No TSP Client available.";
    internal const string SB_INTERNAL_OID_CITY_NAME_STR = "(üY\r\u0083]";
    /// <summary>
    /// Converted once to a byte array, which CreateProductionPlaceRDNMapper uses as the OID for the
    /// CITY entry.
    /// </summary>
    internal static readonly TByteArrayConst SB_INTERNAL_OID_CITY_NAME = (TByteArrayConst) SB_INTERNAL_OID_CITY_NAME_STR;

    /// <summary>
    /// Creates the timestamp class that matches Version, loads it from Element and only then adds
    /// it to TimestampList. If loading throws, the object is freed and the exception rethrown, so a
    /// failed load adds nothing. Unsupported versions throw EElXMLAdESError.
    /// </summary>
    internal static void LoadTimestamp(TElXMLCustomTimestampList TimestampList,
    TElXMLDOMElement Element, short Version, string Name)
    {
      unchecked
      {
        TElXMLTimestamp ObjectA = default(TElXMLTimestamp);
        TElXMLTimestamp_v1_2_2 ObjectB = default(TElXMLTimestamp_v1_2_2);
        TElXMLGenericTimestamp ObjectC = default(TElXMLGenericTimestamp);
        object TempObject = default(object);
        switch (Version)
        {
          case XAdES_v1_1_1:
            {
              ObjectA = new TElXMLTimestamp(Version, Name);
              try
              {
                ObjectA.LoadFromXML(Element);
                TimestampList.Add(ObjectA);
              }
              catch (System.Exception)
              {
                TempObject = ObjectA;
                
                SBUtils.__Global.FreeAndNil(
                  ref TempObject);
                ObjectA = (TElXMLTimestamp) TempObject;
                throw;
              }
              
              break;
            }

          case XAdES_v1_2_2:
            {
              ObjectB = new TElXMLTimestamp_v1_2_2(Version, Name);
              try
              {
                ObjectB.LoadFromXML(Element);
                TimestampList.Add(ObjectB);
              }
              catch (System.Exception)
              {
                TempObject = ObjectB;
                
                SBUtils.__Global.FreeAndNil(
                  ref TempObject);
                ObjectB = (TElXMLTimestamp_v1_2_2) TempObject;
                throw;
              }
              
              break;
            }

          case XAdES_v1_3_2:
          case XAdES_v1_4_1:
            {
              // For v1.3.2 and v1.4.1, the third constructor flag is true only when Name is
              // ArchiveTimeStamp, SigAndRefsTimeStampV2 or RefsOnlyTimeStampV2 and the element is
              // in the v1.4.1 namespace. For example, an ArchiveTimeStamp in the v1.3.2 namespace
              // gets false.
              if (!((Name == "ArchiveTimeStamp" || Name == "SigAndRefsTimeStampV2" || Name == "RefsOnlyTimeStampV2") && Element.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#"))
                ObjectC = new TElXMLGenericTimestamp(Version, Name, false);
              else
                ObjectC = new TElXMLGenericTimestamp(Version, Name, true);
              
              try
              {
                ObjectC.LoadFromXML(Element);
                TimestampList.Add(ObjectC);
              }
              catch (System.Exception)
              {
                TempObject = ObjectC;
                
                SBUtils.__Global.FreeAndNil(
                  ref TempObject);
                ObjectC = (TElXMLGenericTimestamp) TempObject;
                throw;
              }
              
              break;
            }

          default:
            {
              throw new EElXMLAdESError(726274, __Global.SXMLUnsupportedXAdESVersion);
            }

        }
      }
    }

    /// <summary>
    /// Expects the message imprint to be one SEQUENCE holding an algorithm identifier SEQUENCE and
    /// an OCTET STRING digest. On success it returns the hash algorithm for the OID and sets
    /// DigestData to the digest. If any check fails it returns 0 and leaves DigestData unchanged.
    /// </summary>
    internal static int ParseTimestampMessageImprint(TElClientTSPInfo Info, ref byte[] DigestData)
    {
      unchecked
      {
        TElASN1ConstrainedTag DigestInfo = default(TElASN1ConstrainedTag);
        
        TElASN1ConstrainedTag DigestIdentifier = default(TElASN1ConstrainedTag);
        byte[] DigestAlgorithm = null;
        byte[] Parameters = null;
        byte[] MsgImprint = default(byte[]);
        int Result;
        
        int HashAlg = 0;
        try
        {
          DigestInfo = TElASN1ConstrainedTag.CreateInstance();
          MsgImprint = Info.MessageImprint;
          
          if (DigestInfo.LoadFromBuffer(MsgImprint))
          {
            if (DigestInfo.Count == 1 && DigestInfo.GetField(0).CheckType(0x30, true))
            {
              DigestIdentifier = ((TElASN1ConstrainedTag)(DigestInfo.GetField(0)));
              
              if (DigestIdentifier.Count == 2 && DigestIdentifier.GetField(0).CheckType(0x30, true) && DigestIdentifier.GetField(1).CheckType(0x04,
              false))
              {
                // A result of 0 means the algorithm identifier parsed. Any other value leaves
                // HashAlg at 0 and DigestData untouched.
                Result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(
                  DigestIdentifier.GetField(0),
                  ref DigestAlgorithm,
                  ref Parameters,
                  false);
                
                if (Result == 0)
                {
                  HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(DigestAlgorithm);
                  DigestData = ((TElASN1SimpleTag)(DigestIdentifier.GetField(1))).Content;
                }
                
              }
              
            }
            
          }
          
        }
        finally
        {
          // Runs on every path, freeing the ASN.1 tree and releasing the temporary arrays.
          object
          DigestInfoRef = DigestInfo;
          SBUtils.__Global.FreeAndNil(
            ref DigestInfoRef);
          DigestInfo = (TElASN1ConstrainedTag) DigestInfoRef;
          SBUtils.__Global.ReleaseArray(
            ref DigestAlgorithm);
          SBUtils.__Global.ReleaseArray(
            ref Parameters);
          SBUtils.__Global.ReleaseArray(
            ref MsgImprint);
        }
        
        return HashAlg;
      }
    }

    /// <summary>
    /// Accepts either a bare timestamp token or a full timestamp reply that wraps one. Returns the
    /// parsed info, or null when neither form parses.
    /// </summary>
    internal static TElClientTSPInfo ParseTimestampInfo(byte[] Data)
    {
      unchecked
      {
        TElClientTSPInfo Info = new TElClientTSPInfo();
        
        // First tries Data directly as CMS; a nonzero result means that attempt failed.
        int Result = Info.ParseCMS(Data);
        
        if (Result != 0)
        {
          byte[] IncludedData = SBUtils.__Global.EmptyArray();
          // The starting value 2 matters only if ProcessReply throws and the exception is
          // swallowed. Because 2 is neither 0 nor 1, the included data is then not parsed.
          int SecOption = 2;
          int Options = 0;
          TElFileTSPClientExt FileClient = new TElFileTSPClientExt(null);
          
          try
          {
            Result = FileClient.ProcessReply(Data, out SecOption, out Options, out IncludedData, out string ClientTSAName);
          }
          catch (System.Exception E)
          {
            // DefaultExceptionHandler decides whether the exception propagates. When it returns
            // false, the error is swallowed and Result keeps the failure code from the first
            // ParseCMS.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
            {
              throw;
            }
          }
          
          object
          FileClientRef = FileClient;
          SBUtils.__Global.FreeAndNil(
            ref FileClientRef);
          FileClient = (TElFileTSPClientExt) FileClientRef;
          
          // The token inside the reply is parsed only when the reply was processed and SecOption
          // is 0 or 1.
          if (Result == 0 && (SecOption == 0 || SecOption == 1))
            Result = Info.ParseCMS(IncludedData);
          
          SBUtils.__Global.ReleaseArray(
            ref IncludedData);
          
          // When both attempts fail, Info is freed, and FreeAndNil leaves it null, which is the
          // value returned.
          if (Result != 0)
          {
            object
            InfoRef = Info;
            SBUtils.__Global.FreeAndNil(
              ref InfoRef);
            Info = (TElClientTSPInfo) InfoRef;
          }
          
        }
        
        return Info;
      }
    }

    /// <summary>
    /// Builds a new descriptor map for production-place names and returns it to the caller. Country
    /// and state each get two names for the same OID (C and COUNTRY, ST and STATE), and CITY uses
    /// the internal city OID.
    /// </summary>
    internal static TElXMLDescriptorMap CreateProductionPlaceRDNMapper()
    {
      unchecked
      {
        TElXMLDescriptorMap RDNDescriptorMap = new TElXMLDescriptorMap();
        RDNDescriptorMap.ClearOIDs();
        RDNDescriptorMap.ReverseOrder = false;
        RDNDescriptorMap.Add((byte[]) SBConstants.__Global.SB_CERT_OID_COUNTRY, "C");
        RDNDescriptorMap.Add((byte[]) SBConstants.__Global.SB_CERT_OID_COUNTRY, "COUNTRY");
        RDNDescriptorMap.Add((byte[]) SBConstants.__Global.SB_CERT_OID_POSTAL_CODE, "POSTALCODE");
        RDNDescriptorMap.Add((byte[]) SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE, "ST");
        RDNDescriptorMap.Add((byte[]) SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE, "STATE");
        RDNDescriptorMap.Add((byte[]) SB_INTERNAL_OID_CITY_NAME, "CITY");
        RDNDescriptorMap.Add((byte[]) SBConstants.__Global.SB_CERT_OID_STREET_ADDRESS, "STREET");
        return RDNDescriptorMap;
      }
    }
  }
}
