/*
 * Models four trusted-list XML nodes: a postal address, an owning list of postal addresses, an
 * owning list of any-type items, and additional service information. Each class derives from
 * TElTSLNode, overrides its lifecycle members (Destroy, Assign, Clear, IsEmpty) and has a nested
 * MetaClass singleton whose @new builds an instance with the default or a given element name. The
 * address, address-list and service classes read child elements in the namespace that
 * GetTSLNamespaceURI gives for the version passed in. When saving they use the namespace for their
 * own FTSLVersion, which a parent copies into each child just before appending it. The lists own
 * their items: they free them on Delete, Clear and Destroy, and build new copies on Assign.
 */
using System;

using SBXMLCore;
using SBUtils;
using SBStrUtils;

namespace SBTrustedListCore
{

    /// <summary>
    /// One postal address node holding six strings, all empty after construction; FLanguage maps to
    /// the element's own xml:lang attribute and the other five map to same-named child elements.
    /// </summary>
    public class TElTSLPostalAddress : TElTSLNode
    {

        /// <summary>
        /// Taken from and written to the xml:lang attribute, not a child element like the other
        /// fields.
        /// </summary>
        protected internal string FLanguage;
        protected internal string FStreetAddress;
        protected internal string FLocality;
        protected internal string FStateOrProvince;
        protected internal string FPostalCode;
        protected internal string FCountryName;


        /// <summary>
        /// Uses the element name PostalAddress; the other constructor lets a parent give a
        /// different name.
        /// </summary>
        public TElTSLPostalAddress() : this("PostalAddress") { }

        public TElTSLPostalAddress(string AXMLName) : base(AXMLName)
        {
            FLanguage = SBStrUtils.__Global.EmptyString;
            FStreetAddress = SBStrUtils.__Global.EmptyString;
            FLocality = SBStrUtils.__Global.EmptyString;
            FStateOrProvince = SBStrUtils.__Global.EmptyString;
            FPostalCode = SBStrUtils.__Global.EmptyString;
            FCountryName = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// Releases every string field before the base class tears down the node.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FLanguage);
            SBUtils.__Global.ReleaseString(ref FStreetAddress);
            SBUtils.__Global.ReleaseString(ref FLocality);
            SBUtils.__Global.ReleaseString(ref FStateOrProvince);
            SBUtils.__Global.ReleaseString(ref FPostalCode);
            SBUtils.__Global.ReleaseString(ref FCountryName);

            base.Destroy();
        }

        /// <summary>
        /// A source of any other type is rejected with error 741381 before anything changes. The
        /// base state is then copied, and the six string references are copied; .NET strings are
        /// immutable, so later assignments to either node do not affect the other.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            TElTSLPostalAddress SourcePostalAddress;

            if (!(Source is TElTSLPostalAddress))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);

            SourcePostalAddress = Source as TElTSLPostalAddress;

            FLanguage = SourcePostalAddress.FLanguage;
            FStreetAddress = SourcePostalAddress.FStreetAddress;
            FLocality = SourcePostalAddress.FLocality;
            FStateOrProvince = SourcePostalAddress.FStateOrProvince;
            FPostalCode = SourcePostalAddress.FPostalCode;
            FCountryName = SourcePostalAddress.FCountryName;
        }

        /// <summary>
        /// Base state is cleared first and then the six strings are released; IsEmpty treats the
        /// released fields as empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            SBUtils.__Global.ReleaseString(ref FLanguage);
            SBUtils.__Global.ReleaseString(ref FStreetAddress);
            SBUtils.__Global.ReleaseString(ref FLocality);
            SBUtils.__Global.ReleaseString(ref FStateOrProvince);
            SBUtils.__Global.ReleaseString(ref FPostalCode);
            SBUtils.__Global.ReleaseString(ref FCountryName);
        }

        /// <summary>
        /// A null field counts as length zero, so a new or cleared address is empty, while one
        /// non-empty field (for example only CountryName = "DE") makes the whole address non-empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return (((FLanguage == null ? 0 : FLanguage.Length) == 0) &&
                ((FStreetAddress == null ? 0 : FStreetAddress.Length) == 0) &&
                ((FLocality == null ? 0 : FLocality.Length) == 0) &&
                ((FStateOrProvince == null ? 0 : FStateOrProvince.Length) == 0) &&
                ((FPostalCode == null ? 0 : FPostalCode.Length) == 0) &&
                ((FCountryName == null ? 0 : FCountryName.Length) == 0));
        }

        /// <summary>
        /// A field whose child element is absent is not reset here, so a reused object keeps that
        /// old value unless Clear is called before loading. FLanguage is overwritten every time,
        /// from the attribute.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            TElXMLDOMElement AElement;
            string NameSpace;

            base.LoadFromXML(Element, ATSLVersion);

            // The lang attribute is looked up by local name in the XML namespace, matching the
            // xml:lang that SaveToXML writes.
            FLanguage = SBXMLUtils.__Global.XMLStringToString(Element.GetAttributeNS("http://www.w3.org/XML/1998/namespace",
                "lang"));

            // Child lookups use the namespace for the version passed in, not this node's
            // FTSLVersion.
            NameSpace = __Global.GetTSLNamespaceURI(ATSLVersion);

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "StreetAddress", NameSpace);
            if (AElement != null)
            {
                FStreetAddress = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "Locality", NameSpace);
            if (AElement != null)
            {
                FLocality = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "StateOrProvince", NameSpace);
            if (AElement != null)
            {
                FStateOrProvince = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "PostalCode", NameSpace);
            if (AElement != null)
            {
                FPostalCode = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "CountryName", NameSpace);
            if (AElement != null)
            {
                FCountryName = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }
        }

        /// <summary>
        /// Builds on the element created by the base class and appends children in a fixed order:
        /// StreetAddress, Locality, StateOrProvince, PostalCode, CountryName. StreetAddress,
        /// Locality and CountryName are written even when empty, so an address holding only
        /// CountryName still produces empty StreetAddress and Locality elements.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            string TSLNameSpace;
            TElXMLDOMElement TSLPostalAddress;
            TElXMLDOMElement TSLStreetAddress;
            TElXMLDOMElement TSLLocality;
            TElXMLDOMElement TSLStateOrProvince;
            TElXMLDOMElement TSLPostalCode;
            TElXMLDOMElement TSLCountryName;

            TSLPostalAddress = base.SaveToXML(Document, Formatter);

            // xml:lang is set on every save, even when FLanguage is empty.
            TSLPostalAddress.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang",
                SBXMLUtils.__Global.StringToXMLString(FLanguage));

            // The namespace comes from FTSLVersion, which the containing list sets before calling
            // this, rather than from a parameter.
            TSLNameSpace = __Global.GetTSLNamespaceURI(FTSLVersion);

            TSLStreetAddress = Document.CreateElementNS(TSLNameSpace, "StreetAddress");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, TSLPostalAddress, TSLStreetAddress,
                SBXMLUtils.__Global.StringToXMLString(FStreetAddress), 0);

            TSLLocality = Document.CreateElementNS(TSLNameSpace, "Locality");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, TSLPostalAddress, TSLLocality,
                SBXMLUtils.__Global.StringToXMLString(FLocality), 0);

            // Optional part: skipped when null or empty.
            if ((FStateOrProvince == null ? 0 : FStateOrProvince.Length) > 0)
            {
                TSLStateOrProvince = Document.CreateElementNS(TSLNameSpace, "StateOrProvince");
                TElXMLCustomFormatter.AppendElementWithText(Formatter, TSLPostalAddress, TSLStateOrProvince,
                    SBXMLUtils.__Global.StringToXMLString(FStateOrProvince), 0);
            }

            // Optional part: skipped when null or empty.
            if ((FPostalCode == null ? 0 : FPostalCode.Length) > 0)
            {
                TSLPostalCode = Document.CreateElementNS(TSLNameSpace, "PostalCode");
                TElXMLCustomFormatter.AppendElementWithText(Formatter, TSLPostalAddress, TSLPostalCode,
                    SBXMLUtils.__Global.StringToXMLString(FPostalCode), 0);
            }

            TSLCountryName = Document.CreateElementNS(TSLNameSpace, "CountryName");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, TSLPostalAddress, TSLCountryName,
                SBXMLUtils.__Global.StringToXMLString(FCountryName), 0);

            return TSLPostalAddress;
        }

        public string Language { get { return FLanguage; } set { FLanguage = value; } }

        public string StreetAddress { get { return FStreetAddress; } set { FStreetAddress = value; } }

        public string Locality { get { return FLocality; } set { FLocality = value; } }

        public string StateOrProvince { get { return FStateOrProvince; } set { FStateOrProvince = value; } }

        public string PostalCode { get { return FPostalCode; } set { FPostalCode = value; } }

        public string CountryName { get { return FCountryName; } set { FCountryName = value; } }

        /// <summary>
        /// Returns the shared singleton describing this class.
        /// </summary>
        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElTSLNode.MetaClass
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
            {
                return typeof(TElTSLPostalAddress);
            }

            public object @new()
            {
                return new TElTSLPostalAddress();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLPostalAddress(AXMLName);
            }
        }

    }

    /// <summary>
    /// Owning list of postal addresses, written by default under a PostalAddresses element. Items
    /// passed in through Add or Insert are kept without copying and are then freed by Delete,
    /// Clear, Assign or Destroy.
    /// </summary>
    public class TElTSLPostalAddressList : TElTSLNode
    {
        /// <summary>
        /// Items owned by this list, in the order they are written to XML.
        /// </summary>
        protected internal SBLists.ArrayList FPostalAddresses;

        /// <summary>
        /// Frees every item, nulls its slot, then empties the list; Clear, Assign and Destroy all
        /// go through here.
        /// </summary>
        protected internal void ClearPostalAddresses()
        {
            int Index;

            for (Index = 0; Index <= FPostalAddresses.Count - 1; Index++)
            {
                (FPostalAddresses[Index] as TElTSLPostalAddress).Free();
                FPostalAddresses[Index] = null;
            }

            FPostalAddresses.Clear();
        }

        protected internal int GetCount()
        {
            int Result;

            Result = FPostalAddresses.Count;
            return Result;
        }

        /// <summary>
        /// Valid indexes are 0 to Count-1; with two items, index 2 or -1 throws error 741379 with
        /// the index in the message.
        /// </summary>
        protected internal TElTSLPostalAddress GetPostalAddress(int Index)
        {
            TElTSLPostalAddress Result;

            if (Index >= 0 && Index < Count)
            {
                Result = FPostalAddresses[Index] as TElTSLPostalAddress;
            }
            else
            {
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            }

            return Result;
        }

        /// <summary>
        /// Uses the element name PostalAddresses unless a parent supplies another.
        /// </summary>
        public TElTSLPostalAddressList() : this("PostalAddresses") { }

        public TElTSLPostalAddressList(string AXMLName) : base(AXMLName)
        {
            FPostalAddresses = new SBLists.ArrayList();
        }

        /// <summary>
        /// Items are freed before the list that holds them. FreeAndNil takes an object reference,
        /// so the list is passed through Obj and the result is stored back into the field.
        /// </summary>
        public override void Destroy()
        {
            object Obj;

            ClearPostalAddresses();
            Obj = FPostalAddresses;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FPostalAddresses = (SBLists.ArrayList)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Deep copy: the current items are freed, then each source item is copied into a new
        /// TElTSLPostalAddress, so the two lists never share item objects and freeing one leaves
        /// the other intact.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            int I;
            TElTSLPostalAddress Item;
            TElTSLPostalAddressList SourcePostalAddressList;

            if (!(Source is TElTSLPostalAddressList))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);

            ClearPostalAddresses();

            SourcePostalAddressList = Source as TElTSLPostalAddressList;
            for (I = 0; I <= SourcePostalAddressList.Count - 1; I++)
            {
                Item = new TElTSLPostalAddress();
                Item.Assign(SourcePostalAddressList[I] as TElTSLNode);
                FPostalAddresses.Add(Item);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearPostalAddresses();
        }

        /// <summary>
        /// Counts items only; a list holding one empty address is still not empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return (FPostalAddresses.Count == 0);
        }

        /// <summary>
        /// Creates an address with StateOrProvince and PostalCode left empty, appends it, and
        /// returns the position reported by the list's Add.
        /// </summary>
        public int Add(string StreetAddress, string Locality, string CountryName)
        {
            TElTSLPostalAddress PostalAddress;
            int Result;

            PostalAddress = new TElTSLPostalAddress();
            PostalAddress.StreetAddress = StreetAddress;
            PostalAddress.Locality = Locality;
            PostalAddress.CountryName = CountryName;

            Result = FPostalAddresses.Add(PostalAddress);

            return Result;
        }

        /// <summary>
        /// Same as the three-argument form but also sets the two optional fields, which SaveToXML
        /// writes only when non-empty.
        /// </summary>
        public int Add(string StreetAddress, string Locality, string StateOrProvince, string PostalCode, string CountryName)
        {
            TElTSLPostalAddress PostalAddress;
            int Result;

            PostalAddress = new TElTSLPostalAddress();
            PostalAddress.StreetAddress = StreetAddress;
            PostalAddress.Locality = Locality;
            PostalAddress.StateOrProvince = StateOrProvince;
            PostalAddress.PostalCode = PostalCode;
            PostalAddress.CountryName = CountryName;

            Result = FPostalAddresses.Add(PostalAddress);

            return Result;
        }

        /// <summary>
        /// A null item is refused by returning -1 instead of throwing. Otherwise the item's element
        /// name is forced to PostalAddress, so an address built with another name is still written
        /// as PostalAddress, and the list takes ownership of the object itself.
        /// </summary>
        public int Add(TElTSLPostalAddress PostalAddress)
        {
            int Result;

            if (PostalAddress == null)
            {
                Result = -1;
                return Result;
            }

            PostalAddress.FXMLName = "PostalAddress";
            Result = FPostalAddresses.Add(PostalAddress);
            return Result;
        }

        /// <summary>
        /// Builds a new address and places it at Index, shifting later items up by one.
        /// </summary>
        public void Insert(int Index, string StreetAddress, string Locality, string CountryName)
        {
            var PostalAddress = new TElTSLPostalAddress();
            PostalAddress.StreetAddress = StreetAddress;
            PostalAddress.Locality = Locality;
            PostalAddress.CountryName = CountryName;

            FPostalAddresses.Insert(Index, PostalAddress);
        }

        public void Insert(int Index, string StreetAddress, string Locality, string StateOrProvince,
            string PostalCode, string CountryName)
        {
            var PostalAddress = new TElTSLPostalAddress();
            PostalAddress.StreetAddress = StreetAddress;
            PostalAddress.Locality = Locality;
            PostalAddress.StateOrProvince = StateOrProvince;
            PostalAddress.PostalCode = PostalCode;
            PostalAddress.CountryName = CountryName;

            FPostalAddresses.Insert(Index, PostalAddress);
        }

        /// <summary>
        /// Stores the caller's object itself, which the list then owns; unlike Add, the item's
        /// element name is left as it was.
        /// </summary>
        public void Insert(int Index, TElTSLPostalAddress PostalAddress)
        {
            FPostalAddresses.Insert(Index, PostalAddress);
        }

        /// <summary>
        /// Frees the item, then removes its slot so later items move down by one; deleting index 0
        /// of three makes the old index 1 the new index 0. An out-of-range index throws 741379 and
        /// changes nothing.
        /// </summary>
        public void Delete(int Index)
        {
            if (Index >= 0 && Index < Count)
            {
                (FPostalAddresses[Index] as TElTSLPostalAddress).Free();
                FPostalAddresses.RemoveAt(Index);
            }
            else
            {
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            }
        }

        /// <summary>
        /// Appends to whatever the list already holds. Only direct children are visited, and only
        /// element nodes (DOM node type 1) whose local name is PostalAddress are loaded, whatever
        /// their namespace; text, comments and other elements are skipped.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            TElXMLDOMNode AChild;
            TElTSLPostalAddress APostalAddress;
            object Obj;

            base.LoadFromXML(Element, ATSLVersion);

            AChild = Element.FirstChild;
            while (AChild != null)
            {
                if (AChild.NodeType == 1 && AChild.LocalName == "PostalAddress")
                {
                    APostalAddress = new TElTSLPostalAddress();

                    // If loading an item fails, that item is freed before the exception is
                    // rethrown, so the list never holds a half-loaded address; items loaded before
                    // it stay in the list.
                    try
                    {
                        APostalAddress.LoadFromXML(AChild as TElXMLDOMElement, ATSLVersion);
                        FPostalAddresses.Add(APostalAddress);
                    }
                    catch (Exception)
                    {
                        Obj = APostalAddress;
                        SBUtils.__Global.FreeAndNil(ref Obj);
                        APostalAddress = (TElTSLPostalAddress)Obj;
                        throw;
                    }
                }

                AChild = AChild.NextSibling;
            }
        }

        /// <summary>
        /// Each item gets this list's FTSLVersion before being appended, so the children are saved
        /// with the same namespace as the list.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            int I;
            TElTSLPostalAddress APostalAddress;
            TElXMLDOMElement Result;

            Result = base.SaveToXML(Document, Formatter);

            for (I = 0; I <= FPostalAddresses.Count - 1; I++)
            {
                APostalAddress = FPostalAddresses[I] as TElTSLPostalAddress;
                APostalAddress.FTSLVersion = FTSLVersion;

                TElXMLCustomFormatter.AppendElement(Formatter, Result, APostalAddress, Document);
            }

            return Result;
        }

        public int Count { get { return GetCount(); } }

        [System.Runtime.CompilerServices.IndexerName("PostalAddresses")]
        public TElTSLPostalAddress this[int Index] { get { return GetPostalAddress(Index); } }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElTSLNode.MetaClass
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
            {
                return typeof(TElTSLPostalAddressList);
            }

            public object @new()
            {
                return new TElTSLPostalAddressList();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLPostalAddressList(AXMLName);
            }
        }
    }

    /// <summary>
    /// Owning list of TElTSLAnyType items with the same ownership rules as the postal address list;
    /// the default constructor gives an empty element name.
    /// </summary>
    public class TElTSLAnyTypeList : TElTSLNode
    {
        protected internal SBLists.ArrayList FItems;

        /// <summary>
        /// Frees every item, nulls its slot, then empties the list; shared by Clear, Assign and
        /// Destroy.
        /// </summary>
        protected internal void ClearItems()
        {
            int Index;

            for (Index = 0; Index <= FItems.Count - 1; Index++)
            {
                (FItems[Index] as TElTSLAnyType).Free();
                FItems[Index] = null;
            }

            FItems.Clear();
        }

        protected internal int GetCount()
        {
            int Result;

            Result = FItems.Count;
            return Result;
        }

        /// <summary>
        /// Valid indexes are 0 to Count-1; any other index throws 741379 with the index in the
        /// message.
        /// </summary>
        protected internal TElTSLAnyType GetItem(int Index)
        {
            TElTSLAnyType Result;

            if (Index >= 0 && Index < Count)
            {
                Result = FItems[Index] as TElTSLAnyType;
            }
            else
            {
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            }

            return Result;
        }

        public TElTSLAnyTypeList() : this("") { }

        public TElTSLAnyTypeList(string AXMLName) : base(AXMLName)
        {
            FItems = new SBLists.ArrayList();
        }

        /// <summary>
        /// Items are freed before the list itself, which goes through Obj because FreeAndNil takes
        /// an object reference.
        /// </summary>
        public override void Destroy()
        {
            object Obj;

            ClearItems();
            Obj = FItems;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FItems = (SBLists.ArrayList)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Deep copy: the current items are freed, then each source item is copied into a new
        /// TElTSLAnyType, so no item object is shared with the source.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            int I;
            TElTSLAnyType Item;
            TElTSLAnyTypeList SourceAnyTypeList;

            if (!(Source is TElTSLAnyTypeList))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);

            ClearItems();

            SourceAnyTypeList = Source as TElTSLAnyTypeList;
            for (I = 0; I <= SourceAnyTypeList.Count - 1; I++)
            {
                Item = new TElTSLAnyType();
                Item.Assign(SourceAnyTypeList[I] as TElTSLNode);
                FItems.Add(Item);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearItems();
        }

        /// <summary>
        /// Counts items only; empty items still make the list non-empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return (FItems.Count == 0);
        }

        /// <summary>
        /// Appends a new empty TElTSLAnyType and returns its position, so the caller fills it
        /// through the indexer.
        /// </summary>
        public int Add()
        {
            int Result;

            Result = FItems.Add(new TElTSLAnyType());

            return Result;
        }

        /// <summary>
        /// A null item returns -1. Otherwise the list takes ownership of the object without copying
        /// it; unlike the postal address list, the item's element name is kept.
        /// </summary>
        public int Add(TElTSLAnyType Item)
        {
            int Result;

            if (Item == null)
            {
                Result = -1;
                return Result;
            }

            Result = FItems.Add(Item);

            return Result;
        }

        /// <summary>
        /// Stores the caller's object at Index and takes ownership, shifting later items up by one.
        /// </summary>
        public void Insert(int Index, TElTSLAnyType Item)
        {
            FItems.Insert(Index, Item);
        }

        /// <summary>
        /// Frees the item and removes its slot, shifting later items down by one; an out-of-range
        /// index throws 741379 and changes nothing.
        /// </summary>
        public void Delete(int Index)
        {
            if (Index >= 0 && Index < Count)
            {
                (FItems[Index] as TElTSLAnyType).Free();
                FItems.RemoveAt(Index);
            }
            else
            {
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            }
        }

        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            throw new EElTSLError(741378, "Not implemented");
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            throw new EElTSLError(741378, "Not implemented");
        }

        public int Count { get { return GetCount(); } }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElTSLAnyType this[int Index] { get { return GetItem(Index); } }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElTSLNode.MetaClass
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
            {
                return typeof(TElTSLAnyTypeList);
            }

            public object @new()
            {
                return new TElTSLAnyTypeList();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLAnyTypeList(AXMLName);
            }
        }
    }

    /// <summary>
    /// Service information node with a multilingual URI, an optional InformationValue string and an
    /// OtherInformation any-type child. The two child objects are created in the constructor and
    /// owned by this node, so the getters return live objects until Destroy frees them.
    /// </summary>
    public class TElTSLAdditionalServiceInformation : TElTSLNode
    {
        protected internal TElTSLMultiLangURI FURI;
        protected internal TElTSLAnyType FOtherInformation;
        protected internal string FInformationValue;


        public TElTSLAdditionalServiceInformation() : this("AdditionalServiceInformation") { }

        public TElTSLAdditionalServiceInformation(string AXMLName) : base(AXMLName)
        {
            FURI = new TElTSLMultiLangURI();
            FInformationValue = SBStrUtils.__Global.EmptyString;
            // OtherInformation is given its element name explicitly; FURI relies on its own
            // class's default name.
            FOtherInformation = new TElTSLAnyType("OtherInformation");
        }

        /// <summary>
        /// Frees both child objects and nils their fields, then releases the string, before the
        /// base teardown.
        /// </summary>
        public override void Destroy()
        {
            object Obj;

            Obj = FURI;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FURI = (TElTSLMultiLangURI)Obj;
            Obj = FOtherInformation;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FOtherInformation = (TElTSLAnyType)Obj;
            SBUtils.__Global.ReleaseString(ref FInformationValue);
            base.Destroy();
        }

        /// <summary>
        /// Children are copied into the existing objects with Assign rather than replaced, so
        /// references previously obtained from URI and OtherInformation stay valid and start
        /// reflecting the copied content.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            TElTSLAdditionalServiceInformation SourceAdditionalServiceInformation;

            if (!(Source is TElTSLAdditionalServiceInformation))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);

            SourceAdditionalServiceInformation = Source as TElTSLAdditionalServiceInformation;

            FURI.Assign(SourceAdditionalServiceInformation.FURI);
            FInformationValue = SourceAdditionalServiceInformation.FInformationValue;
            FOtherInformation.Assign(SourceAdditionalServiceInformation.FOtherInformation);
        }

        /// <summary>
        /// Children are cleared in place, not recreated, so references previously returned by URI
        /// and OtherInformation stay valid.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            FURI.Clear();
            SBUtils.__Global.ReleaseString(ref FInformationValue);
            FOtherInformation.Clear();
        }

        /// <summary>
        /// Empty only when the URI, InformationValue and OtherInformation are all empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return (FURI.IsEmpty() && ((FInformationValue == null ? 0 : FInformationValue.Length) == 0)
                && FOtherInformation.IsEmpty());
        }

        /// <summary>
        /// Each part is loaded only when its child element is found in the version's namespace; a
        /// part whose element is missing keeps its current content, so call Clear before reusing an
        /// object.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            TElXMLDOMElement AElement;
            string NameSpace;

            base.LoadFromXML(Element, ATSLVersion);

            NameSpace = __Global.GetTSLNamespaceURI(ATSLVersion);

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "URI", NameSpace);
            if (AElement != null)
            {
                FURI.LoadFromXML(AElement, ATSLVersion);
            }

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "InformationValue", NameSpace);
            if (AElement != null)
            {
                FInformationValue = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }

            AElement = SBXMLUtils.__Global.FindChildElement(Element, "OtherInformation", NameSpace);
            if (AElement != null)
            {
                FOtherInformation.LoadFromXML(AElement, ATSLVersion);
            }
        }

        /// <summary>
        /// The URI child is appended on every save, even when empty; InformationValue is written
        /// only when non-empty, and OtherInformation only when it is not empty.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            string TSLNameSpace;
            TElXMLDOMElement InformationValue;
            TElXMLDOMElement TSLAdditionalServiceInformation;
            string XMLString;

            TSLAdditionalServiceInformation = base.SaveToXML(Document, Formatter);

            TSLNameSpace = __Global.GetTSLNamespaceURI(FTSLVersion);

            // Copied before appending so the URI is saved with this node's version.
            FURI.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, TSLAdditionalServiceInformation, FURI, Document);

            if ((FInformationValue == null ? 0 : FInformationValue.Length) > 0)
            {
                InformationValue = Document.CreateElementNS(TSLNameSpace, "InformationValue");
                XMLString = SBXMLUtils.__Global.StringToXMLString(FInformationValue);
                TElXMLCustomFormatter.AppendElementWithText(Formatter, TSLAdditionalServiceInformation, InformationValue, XMLString, 0);
            }

            if (!FOtherInformation.IsEmpty())
            {
                // Copied before appending so the child is saved with this node's version.
                FOtherInformation.FTSLVersion = FTSLVersion;
                TElXMLCustomFormatter.AppendElement(Formatter, TSLAdditionalServiceInformation, FOtherInformation, Document);
            }

            return TSLAdditionalServiceInformation;
        }

        /// <summary>
        /// Read-only: the object belongs to this node, so callers edit it in place and must not
        /// free it, because Destroy frees it.
        /// </summary>
        public TElTSLMultiLangURI URI { get { return FURI; } }

        public string InformationValue { get { return FInformationValue; } set { FInformationValue = value; } }

        /// <summary>
        /// Read-only for the same reason as URI: the node owns and frees this object.
        /// </summary>
        public TElTSLAnyType OtherInformation { get { return FOtherInformation; } }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElTSLNode.MetaClass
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
            {
                return typeof(TElTSLAdditionalServiceInformation);
            }

            public object @new()
            {
                return new TElTSLAdditionalServiceInformation();
            }

            public override object @new(string AXMLName)
            {
                return new TElTSLAdditionalServiceInformation(AXMLName);
            }
        }
    }
}
