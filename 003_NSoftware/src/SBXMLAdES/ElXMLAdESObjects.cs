/*
 * Defines XAdES building blocks: owning lists of encapsulated PKI data, HashDataInfo entries,
 * Include entries and TSP clients, plus typed views over a shared timestamp list base.
 * TElXMLHashDataInfo and TElXMLInclude read and write their XML attributes and turn a supplied
 * context into bytes for hashing. That context is either raw bytes or a DOM node, and for Include
 * it can also be a prepared reference. Callers must set URIData, URINode or URIReference before
 * GetHashData or ProcessIncludeData, because XML loading fills only the URI, flag and transforms.
 * Every list frees the items it removes, except a TSP client list built without ownership.
 */
#pragma warning disable 1574,1591

namespace SBXMLAdES 
{
using System;

using SBUtils = SBUtils.__Global;
using SBStrUtils = SBStrUtils.__Global;
using SBXMLUtils = SBXMLUtils.__Global;

    /// <summary>
    /// Owning list: Delete, Clear and Destroy all call Free on the stored items, so an item added
    /// here must not be freed elsewhere.
    /// </summary>
    public class TElXMLEncapsulatedPKIDataList : SBBaseClasses.TSBDisposableBase
    {
        
        protected SBLists.ArrayList FPKIDatas;

        /// <summary>
        /// Reports the live size of the backing list; the indexer's bounds check relies on it.
        /// </summary>
        protected int GetCount()
        {
            int Result = FPKIDatas.Count;
            return Result;
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1. Any other value raises the out-of-bounds error with
        /// the index as its argument.
        /// </summary>
        protected TElXMLEncapsulatedPKIData GetPKIData(int Index)
        {
            TElXMLEncapsulatedPKIData Result;
            if ((Index >= 0) && (Index < Count))
                Result = FPKIDatas[Index] as TElXMLEncapsulatedPKIData;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);

            return Result;
        }

		public TElXMLEncapsulatedPKIDataList() : base()
        {
            this.FPKIDatas = new SBLists.ArrayList();
        }

        /// <summary>
        /// Items are freed through Clear before the backing list itself is released. The object
        /// temporary exists because a ref argument must match the parameter type exactly, and the
        /// nil result is then written back to the field.
        /// </summary>
        public override void Destroy()
        {
            this.Clear();
            object tmpFPKIDatas = FPKIDatas;
            SBUtils.FreeAndNil(ref tmpFPKIDatas);
            FPKIDatas = (SBLists.ArrayList)tmpFPKIDatas;
            base.Destroy();
        }

        /// <summary>
        /// Deep copy: the current items are freed, then each source item is copied into a new
        /// instance built with AVersion, so the two lists never share items. With 3 source items
        /// the bound is 2 and J runs 0, 1, 2. With 0 items the bound is -1, so the guard skips the
        /// do-while entirely.
        /// </summary>
        public void Assign(TElXMLEncapsulatedPKIDataList Source, short AVersion)
        {
            int J = 0;
            TElXMLEncapsulatedPKIData PKIData;
            this.Clear();
            int __tmpJ0003 = Source.FPKIDatas.Count - 1;
            J = 0;
			if (J <= __tmpJ0003)
				do
				{
					PKIData = new TElXMLEncapsulatedPKIData(AVersion);
					PKIData.Assign(Source.FPKIDatas[J] as TElXMLEncapsulatedPKIData);
					this.FPKIDatas.Add(PKIData);
					J++;
				} while (J != __tmpJ0003 + 1);
        }

        /// <summary>
        /// A null item is not stored, and the call returns -1 instead of an index. Otherwise it
        /// returns the position the backing list assigns.
        /// </summary>
        public int Add(TElXMLEncapsulatedPKIData APKIData)
        {
            if (APKIData != null) 
                return this.FPKIDatas.Add(APKIData);
            else
                return -1;
        }

        /// <summary>
        /// Unlike Add, there is no null filter here; the value goes straight to the backing list's
        /// Insert.
        /// </summary>
        public void Insert(int Index, TElXMLEncapsulatedPKIData APKIData)
        {
            this.FPKIDatas.Insert(Index, APKIData);
        }

        /// <summary>
        /// The item is freed before it is removed, so any outside reference to it is no longer
        /// usable afterwards.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
			{
                (this.FPKIDatas[Index] as TElXMLEncapsulatedPKIData).Free();
                this.FPKIDatas.RemoveAt(Index);
			}
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// The null check lets Clear run harmlessly once Destroy has released the backing list.
        /// </summary>
        public virtual void Clear()
        {
            if (FPKIDatas == null)
                return;
            // Each slot is freed and nulled one by one before the final Clear empties the list.
            // The upper bound is taken once, before the loop starts.
            int __temp0003 = FPKIDatas.Count - 1;
            int I = 0;
			if (I <= __temp0003)
				do
				{
					(FPKIDatas[I] as TElXMLEncapsulatedPKIData).Free();
					FPKIDatas[I] = null;
					I++;
				} while (I != __temp0003 + 1);
            this.FPKIDatas.Clear();
        }

        public int Count
        {
            get { return GetCount();}
        }

		/// <summary>
		/// IndexerName sets the name other .NET languages see for this read-only indexer; access
		/// goes through GetPKIData's bounds check.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PKIData")]
        public TElXMLEncapsulatedPKIData this[int Index]
        {
            get { return GetPKIData(Index); }
        }

    }


    /// <summary>
    /// XAdES HashDataInfo element: a URI plus a transform chain, with a separately supplied context
    /// from which GetHashData derives the bytes to hash.
    /// </summary>
    public class TElXMLHashDataInfo : TElXMLAdESElement
    {
        /// <summary>
        /// Factory singleton that builds TElXMLHashDataInfo through the base MetaClass without
        /// naming the concrete type. ActualType reports that type.
        /// </summary>
        public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() {}

			public override Type ActualType()
			{
				return typeof(TElXMLHashDataInfo);
			}

			public object @new(short AVersion)
			{
				return new TElXMLHashDataInfo(AVersion);
			}

			public object @new(short AVersion, String AName)
			{
				return new TElXMLHashDataInfo(AVersion, AName);
			}

			public override object @new(short AVersion, String AName, bool SupportedV141)
			{
				return new TElXMLHashDataInfo(AVersion, AName, SupportedV141);
			}

		}
		/// <summary>
		/// Created in the constructor and freed in Destroy, so whatever chain is held at
		/// destruction time is freed. The setter replaces it without freeing the previous one.
		/// </summary>
		protected SBXMLTransform.TElXMLTransformChain FTransformChain;
        protected String FURI;
        /// <summary>
        /// URIData and URINode are the hashing context. They are not read from or written to XML
        /// and must be set by the caller.
        /// </summary>
        protected byte[] FURIData;
        protected SBXMLCore.TElXMLDOMNode FURINode;

    	override protected TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLHashDataInfo(AVersion);
		}

        /// <summary>
        /// Defaults the element name to HashDataInfo and leaves the v1.4.1 flag off.
        /// </summary>
        public TElXMLHashDataInfo(short AVersion) : this(AVersion, "HashDataInfo", false)
        {
        }

        public TElXMLHashDataInfo(short AVersion, String AName) : this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// FNamespaceURI is set by the base constructor before this body runs, so the transform
        /// chain takes the element's namespace.
        /// </summary>
        public TElXMLHashDataInfo(short AVersion, String AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            this.FTransformChain = new SBXMLTransform.TElXMLTransformChain(this.FNamespaceURI);
            this.FURI = SBXMLDefs.__Global.EmptyXMLString;
        }



        /// <summary>
        /// Frees the transform chain, releases the URI string and data, and drops the node
        /// reference without freeing it.
        /// </summary>
        public override void Destroy()
        {
            object tmpFTransformChain = FTransformChain;
            SBUtils.FreeAndNil(ref tmpFTransformChain);
            FTransformChain = (SBXMLTransform.TElXMLTransformChain)tmpFTransformChain;
            SBUtils.ReleaseString(ref FURI);
            SBUtils.ReleaseArray(ref FURIData);
            FURINode = null;
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new SBXMLDefs.EElXMLAdESError("Not implemented");
        }

        /// <summary>
        /// Resets only the URI and the transforms. URIData and URINode survive, so a context set
        /// earlier is still used by GetHashData.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.FURI = SBXMLDefs.__Global.EmptyXMLString;
            this.FTransformChain.Clear();
        }

        /// <summary>
        /// Counts as empty only when the URI is null or empty and no transforms are loaded; either
        /// one makes the element non-empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool Result = ((FURI == null) || (FURI.Length == 0)) && (this.FTransformChain.Count == 0);
            return Result;
        }

        /// <summary>
        /// Reads the URI from the lowercase "uri" attribute. The chain is loaded only when a
        /// Transforms child in this element's namespace exists, so an element without one keeps its
        /// current transforms.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            this.FURI = Element["uri"];
            SBXMLCore.TElXMLDOMElement TransformsElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "Transforms", this.FNamespaceURI);
            if (TransformsElement != null)
                this.FTransformChain.LoadFromXML(TransformsElement);
        }

        /// <summary>
        /// Writes the URI back to the lowercase "uri" attribute, and the formatter appends the
        /// transform chain as a child.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            Result["uri"] = FURI;
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, this.FTransformChain, Document);
            return Result;
        }

        /// <summary>
        /// Non-empty URIData takes precedence over URINode. An empty byte array falls through to
        /// the node, and when both are missing the "requires a context" error is raised. In each
        /// case the chosen input is run through the transform chain with the fixed argument 1.
        /// </summary>
        public byte[] GetHashData()
		{
            TElXMLHashDataInfo This = this;
            byte[] TempBuff;

            if (This.URIData != null && ((System.Array)This.URIData).Length > 0)
            {                
                TempBuff = This.TransformChain.TransformData(This.URIData, 1);
            }
            else if (This.URINode != null)
            {
                TempBuff = This.TransformChain.TransformData(This.URINode, 1);
            }
            else
            {
                throw new SBXMLDefs.EElXMLAdESError((int)725505,  "Reference requires a context");
            }

            return TempBuff;
        }

        public SBXMLTransform.TElXMLTransformChain TransformChain
        {
            get { return FTransformChain; }
            set { FTransformChain = value; }
        }

        public String URI
        {
            get { return FURI; }
            set { FURI = value; }
        }

        public byte[] URIData
        {
            get { return FURIData; }
            set { FURIData = value; }
        }

        public SBXMLCore.TElXMLDOMNode URINode
        {
            get { return FURINode; }
            set { FURINode = value; }
        }

                
		/// <summary>
		/// Returns the shared factory singleton so the base class can build instances of this type.
		/// </summary>
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

    }

    /// <summary>
    /// Owning list of HashDataInfo entries with the same Add, Delete and Clear rules as the PKI
    /// data list.
    /// </summary>
    public class TElXMLHashDataInfoList : SBBaseClasses.TSBDisposableBase
    {
        
        protected SBLists.ArrayList FHashes;

        protected int GetCount()
        {
            int Result = this.FHashes.Count;
            return Result;
        }

        /// <summary>
        /// Raises the out-of-bounds error for any index outside 0 to Count-1.
        /// </summary>
        protected TElXMLHashDataInfo GetHashDataInfo(int Index)
        {
            TElXMLHashDataInfo Result;
            if ((Index >= 0) && (Index < Count))
                Result = this.FHashes[Index] as TElXMLHashDataInfo;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);

            return Result;
        }

        public TElXMLHashDataInfoList() : base()
        {
            this.FHashes = new SBLists.ArrayList();
        }

        /// <summary>
        /// Frees every entry through Clear, then releases the backing list through a typed
        /// temporary for the ref call.
        /// </summary>
        public override void Destroy()
        {
            this.Clear();
            object tmpFHashes = FHashes;
            SBUtils.FreeAndNil(ref tmpFHashes);
            FHashes = (SBLists.ArrayList)tmpFHashes;
            base.Destroy();
        }

        /// <summary>
        /// A null entry is not stored, and the call returns -1.
        /// </summary>
        public int Add(TElXMLHashDataInfo AHashDataInfo)
        {
            if (AHashDataInfo != null) 
                return this.FHashes.Add(AHashDataInfo);
            else
                return -1;
        }

        public void Insert(int Index, TElXMLHashDataInfo AHashDataInfo)
        {
            this.FHashes.Insert(Index, AHashDataInfo);
        }

        /// <summary>
        /// The entry is freed before its slot is removed.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
			{
                (this.FHashes[Index] as TElXMLHashDataInfo).Free();
                this.FHashes.RemoveAt(Index);
			}
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// Frees and nulls each slot, then empties the list. An empty list gives a bound of -1, so
        /// the loop body never runs.
        /// </summary>
        public void Clear()
        {
            int __temp0003 = FHashes.Count - 1;
            int I = 0;
            if (I <= __temp0003)
                do
                {
                    (FHashes[I] as TElXMLHashDataInfo).Free();
                    FHashes[I] = null;
                    I++;
                } while (I != __temp0003 + 1);
            this.FHashes.Clear();
        }

        public int Count
        {
            get { return GetCount();}
        }

		/// <summary>
		/// Read-only indexer published as HashDataInfo, checked by GetHashDataInfo.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("HashDataInfo")]
        public TElXMLHashDataInfo this[int Index]
        {
            get { return GetHashDataInfo(Index); }
        }

    }

    /// <summary>
    /// Typed view over the inherited FTimestamps storage for TElXMLTimestamp items.
    /// </summary>
    public class TElXMLTimestampList : TElXMLCustomTimestampList
    {
        
        /// <summary>
        /// Bounds come from the inherited Count. The "as" cast yields null for a stored item of
        /// another timestamp type.
        /// </summary>
        protected TElXMLTimestamp GetTimestamp(int Index)
        {
            TElXMLTimestamp Result;
            if ((Index >= 0) && (Index < Count))
                Result = FTimestamps[Index] as TElXMLTimestamp;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);

            return Result;
        }

        /// <summary>
        /// A null timestamp is skipped, and the call returns -1.
        /// </summary>
        public int Add(TElXMLTimestamp ATimestamp)
        {
            if (ATimestamp != null) 
                return this.FTimestamps.Add(ATimestamp);
            else
                return -1;
        }

        public void Insert(int Index, TElXMLTimestamp ATimestamp)
        {
            this.FTimestamps.Insert(Index, ATimestamp);
        }

		[System.Runtime.CompilerServices.IndexerName("Timestamp")]
        public TElXMLTimestamp this[int Index]
        {
            get { return GetTimestamp(Index); }
        }

    }
    
    /// <summary>
    /// XAdES Include element: a URI, a referencedData flag, and one of three contexts (bytes, DOM
    /// node or prepared reference) from which ProcessIncludeData feeds a hash.
    /// </summary>
    public class TElXMLInclude : TElXMLAdESElement
    {
        /// <summary>
        /// Factory singleton that builds TElXMLInclude through the base MetaClass.
        /// </summary>
        public class MetaClass : TElXMLAdESElement.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() {}

			public override Type ActualType()
			{
				return typeof(TElXMLInclude);
			}

			public object @new(short AVersion)
			{
				return new TElXMLInclude(AVersion);
			}

			public object @new(short AVersion, String AName)
			{
				return new TElXMLInclude(AVersion, AName);
			}

			public override object @new(short AVersion, String AName, bool SupportedV141)
			{
				return new TElXMLInclude(AVersion, AName, SupportedV141);
			}

		}

        /// <summary>
        /// DOM node type 1 denotes an element node. It gates the casts to TElXMLDOMElement below.
        /// </summary>
        private const int ElementNodeType = 1;

		protected bool FReferencedData;
        protected String FURI;
        /// <summary>
        /// FURIData, FURINode and FURIReference are the context consulted by ProcessIncludeData, in
        /// that order. None of them is loaded from XML.
        /// </summary>
        protected byte[] FURIData;
        protected SBXMLCore.TElXMLDOMNode FURINode;
        protected SBXMLSec.TElXMLReference FURIReference;

    	override protected TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLInclude(AVersion);
		}

        public TElXMLInclude(short AVersion) : this(AVersion, "Include", false)
        {
        }

        public TElXMLInclude(short AVersion, String AName) : this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// Starts with an empty URI, an empty data array, no node or reference, and the flag off.
        /// </summary>
        public TElXMLInclude(short AVersion, String AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            this.FURI = SBXMLDefs.__Global.EmptyXMLString;
            SBUtils.SetLength(ref FURIData, 0);
            this.FURINode = null;
            this.FURIReference = null;
            this.FReferencedData = false;
        }

        /// <summary>
        /// Releases the URI string and data, and only drops the node and reference without freeing
        /// them.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.ReleaseString(ref FURI);
            SBUtils.ReleaseArray(ref FURIData);
            this.FURINode = null;
            this.FURIReference = null;
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new SBXMLDefs.EElXMLAdESError("Not implemented");
        }

        /// <summary>
        /// Unlike HashDataInfo.Clear, this also discards the data, node, reference and flag, so the
        /// context must be supplied again after a Clear.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.FURI = SBXMLDefs.__Global.EmptyXMLString;
            SBUtils.SetLength(ref FURIData, 0);
            this.FURINode = null;
            this.FURIReference = null;
            this.FReferencedData = false;
        }

        /// <summary>
        /// Emptiness depends only on the URI; a set context or flag does not count.
        /// </summary>
        public override bool IsEmpty()
        {
            bool Result = ((FURI == null) || (FURI.Length == 0));
            return Result;
        }

        /// <summary>
        /// The flag accepts "true" or "1" after trimming and lowercasing, so " TRUE " gives true
        /// and anything else gives false. The URI is read from "URI", falling back to lowercase
        /// "uri" when that is null or empty.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            String Buff = SBStrUtils.StringToLowerInvariant(SBStrUtils.StringTrim(Element["referencedData"]));
            FReferencedData = ((Buff == "true") || (Buff == "1"));
            this.FURI = Element["URI"];
            if ((FURI == null) || (FURI.Length == 0))
            {
                FURI = Element["uri"];
            }
            SBUtils.ReleaseString(ref Buff);
        }

        /// <summary>
        /// referencedData is written as "true" when the flag is set. It is written as "false" when
        /// the flag is off but the context is a reference object or a node that is an XML-DSig
        /// Reference element, compared by namespace and lowercased local name. Otherwise the
        /// attribute is omitted.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            Result["URI"] = FURI;

            if (FReferencedData) 
            {
                Result["referencedData"] = "true"; 
            }
            else if (FURIReference != null || (FURINode != null && FURINode.NodeType == ElementNodeType 
				&& (FURINode as SBXMLCore.TElXMLDOMElement).NamespaceURI == "http://www.w3.org/2000/09/xmldsig#" 
				&& SBStrUtils.StringToLowerInvariant((FURINode as SBXMLCore.TElXMLDOMElement).LocalName) == "reference"))
            {
                Result["referencedData"] = "false";
            }

            return Result;
        }

        /// <summary>
        /// Feeds this Include's content into HashFunc. Non-empty URIData is hashed as is. A node
        /// without the flag is hashed as its canonical outer XML in UTF-8. A flagged node is read
        /// as a Reference and its target is resolved and transformed. A URIReference without a node
        /// processes itself and adds nothing here.
        /// </summary>
        public void ProcessIncludeData(short CanonicalizationMethod, SBHashFunction.TElHashFunction HashFunc)
        {
            SBXMLSec.TElXMLReference TempReference;
            SBXMLCore.TElXMLDOMNode TempNode;

            String LocalFragment = null;
            byte[] IncludeData = SBUtils.EmptyArray();
            try
            {
                if (FURIData != null && ((System.Array)FURIData).Length > 0)
                {                    
                    IncludeData = FURIData;
                }
                else if (FURINode != null)
                {
                    // Without the flag, the node itself is the included content, serialized with
                    // the given canonicalization method.
                    if (!FReferencedData)
                    {
	                	LocalFragment = FURINode.GetOuterXMLCanonical(CanonicalizationMethod);
                        IncludeData = SBStrUtils.StrToUTF8(LocalFragment);
                    }
                    else
                    {
                        // With the flag, the node must be an element, because it is parsed as a
                        // Reference below; text or other node types are rejected.
                        if (FURINode.NodeType != ElementNodeType)
						{
                            throw new SBXMLDefs.EElXMLAdESError(726282, "Include has a wrong context.");
						}
                        // A temporary Reference is parsed from the node only to get its URI and
                        // transforms, and the finally block frees it whether or not resolution
                        // succeeds.
                        TempReference = new SBXMLSec.TElXMLReference();
                        try
                        {
                            TempReference.LoadFromXML(FURINode as SBXMLCore.TElXMLDOMElement);
                            TempNode = null;

                            // An empty Reference URI selects the whole document's root element. A
                            // local "#id" URI is resolved by searching for the id from the root.
                            // Any other URI leaves TempNode null and raises the "requires a
                            // context" error.
                            if ((TempReference.URI == null) || (TempReference.URI.Length == 0))
                                TempNode = FURINode.OwnerDocument.DocumentElement;
                            else if (SBXMLUtils.ExtractIdFromLocalURI(TempReference.URI, out LocalFragment) && 
                                (LocalFragment != null) && (LocalFragment.Length > 0))
                            {
                                TempNode = SBXMLUtils.FindElementById(FURINode.OwnerDocument.DocumentElement, LocalFragment);
                            }

                            if (TempNode == null)
                            {
                                throw new SBXMLDefs.EElXMLAdESError((int)725505,  "Reference requires a context");
                            }
                            IncludeData = TempReference.TransformChain.TransformData(TempNode, CanonicalizationMethod);
                        }
                        finally
                        {
                            object tmpTempReference = TempReference;
                            SBUtils.FreeAndNil(ref tmpTempReference);
                            TempReference = (SBXMLSec.TElXMLReference)tmpTempReference;
                        }
                    }
                }
                else
                {
                    // The reference-object path is allowed only with the flag set. It leaves
                    // IncludeData empty, so the Update below is skipped and ProcessData does the
                    // hashing.
                    if (FURIReference != null)
                    {
                        if (!FReferencedData)
                        {
                            throw new SBXMLDefs.EElXMLAdESError(726282, "Include has a wrong context.");
                        }
                        FURIReference.ProcessData(HashFunc, CanonicalizationMethod);
                    }
                    else
                    {
                        throw new SBXMLDefs.EElXMLAdESError(726281, "Include require context.");
                    }
                }
                
                // Zero-length input is never passed to Update, so an empty canonical result adds
                // nothing to the hash.
                if (IncludeData != null && ((System.Array)IncludeData).Length > 0)
                {
                    HashFunc.Update(IncludeData, 0, ((System.Array)IncludeData).Length);
                }
            }
            finally
            {
                SBUtils.ReleaseArray(ref IncludeData);
                SBUtils.ReleaseString(ref LocalFragment);
            }
        }

        public bool ReferencedData
        {
            get { return FReferencedData; }
            set { FReferencedData = value; }
        }
        
        public String URI
        {
            get { return FURI; }
            set { FURI = value; }
        }

        public byte[] URIData
        {
            get { return FURIData; }
            set { FURIData = value; }
        }

        public SBXMLCore.TElXMLDOMNode URINode
        {
            get { return FURINode; }
            set { FURINode = value; }
        }

        /// <summary>
        /// Prepared reference used only when neither URIData nor URINode is set, and then only with
        /// ReferencedData true.
        /// </summary>
        public SBXMLSec.TElXMLReference URIReference
        {
            get { return FURIReference; }
            set { FURIReference = value; }
        }

    
		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

    }

    /// <summary>
    /// Owning list of Include entries; Delete, Clear and Destroy free the entries they remove.
    /// </summary>
    public class TElXMLIncludeList : SBBaseClasses.TSBDisposableBase
    {
        
        protected SBLists.ArrayList FIncludes;

        protected int GetCount()
        {
            int Result = FIncludes.Count;
            return Result;
        }

        /// <summary>
        /// Raises the out-of-bounds error for any index outside 0 to Count-1.
        /// </summary>
        protected TElXMLInclude GetInclude(int Index)
        {
            TElXMLInclude Result;
            if ((Index >= 0) && (Index < Count))
                Result = FIncludes[Index] as TElXMLInclude;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);

            return Result;
        }

        public TElXMLIncludeList() : base()
        {
            this.FIncludes = new SBLists.ArrayList();
        }

        /// <summary>
        /// Frees every entry through Clear, then releases the backing list through a typed
        /// temporary for the ref call.
        /// </summary>
        public override void Destroy()
        {
            this.Clear();
            object tmpFIncludes = FIncludes;
            SBUtils.FreeAndNil(ref tmpFIncludes);
            FIncludes = (SBLists.ArrayList)tmpFIncludes;
            base.Destroy();
        }

        /// <summary>
        /// A null entry is not stored, and the call returns -1.
        /// </summary>
        public int Add(TElXMLInclude AInclude)
        {
            if (AInclude != null) 
                return this.FIncludes.Add(AInclude);
            else
                return -1;
        }

        public void Insert(int Index, TElXMLInclude AInclude)
        {
            this.FIncludes.Insert(Index, AInclude);
        }

        /// <summary>
        /// The entry is freed before its slot is removed.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                (this.FIncludes[Index] as TElXMLInclude).Free();
                this.FIncludes.RemoveAt(Index);
            }
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// Frees and nulls each slot, then empties the list. With zero entries the bound is -1 and
        /// the loop is skipped.
        /// </summary>
        public void Clear()
        {
            int __temp0003 = FIncludes.Count - 1;
            int I = 0;
            if (I <= __temp0003)
                do
                {
                    (FIncludes[I] as TElXMLInclude).Free();
                    FIncludes[I] = null;
                    I++;
                } while (I != __temp0003 + 1);
            this.FIncludes.Clear();
        }

        public int Count
        {
            get { return GetCount();}
        }

    	/// <summary>
    	/// Read-only indexer published under the name Includes.
    	/// </summary>
    	[System.Runtime.CompilerServices.IndexerName("Includes")]
        public TElXMLInclude this[int Index]
        {
            get { return GetInclude(Index); }
        }

    }

    /// <summary>
    /// Typed view over the inherited FTimestamps for TElXMLTimestamp_v1_2_2 items, matching
    /// TElXMLTimestampList in behavior.
    /// </summary>
    public class TElXMLTimestampList_v1_2_2 : TElXMLCustomTimestampList
    {
        
        /// <summary>
        /// The "as" cast returns null for a stored timestamp of another class; an out-of-range
        /// index raises the bounds error.
        /// </summary>
        protected TElXMLTimestamp_v1_2_2 GetTimestamp(int Index)
        {
            TElXMLTimestamp_v1_2_2 Result;
            if ((Index >= 0) && (Index < Count))
                Result = FTimestamps[Index] as TElXMLTimestamp_v1_2_2;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);

            return Result;
        }

        /// <summary>
        /// A null timestamp is skipped, and the call returns -1.
        /// </summary>
        public int Add(TElXMLTimestamp_v1_2_2 ATimestamp)
        {
            if (ATimestamp != null) 
                return this.FTimestamps.Add(ATimestamp);
            else
                return -1;
        }

        public void Insert(int Index, TElXMLTimestamp_v1_2_2 ATimestamp)
        {
            this.FTimestamps.Insert(Index, ATimestamp);
        }

		[System.Runtime.CompilerServices.IndexerName("Timestamp")]
        public TElXMLTimestamp_v1_2_2 this[int Index]
        {
            get { return GetTimestamp(Index); }
        }

    }

    /// <summary>
    /// List of TSP clients whose ownership is fixed at construction. With ownership, removed
    /// clients are freed; without it, they are only dropped from the list.
    /// </summary>
    public class TElCustomTSPClientList : SBBaseClasses.TSBDisposableBase
    {
        
        protected SBLists.ArrayList FTSPClients;
        /// <summary>
        /// Has no setter, so the ownership mode chosen in the constructor holds for the list's
        /// whole life.
        /// </summary>
        protected bool FOwnItems;

        protected int GetCount()
        {
            int Result = FTSPClients.Count;
            return Result;
        }

        /// <summary>
        /// Raises the out-of-bounds error for any index outside 0 to Count-1.
        /// </summary>
        protected SBTSPClient.TElCustomTSPClient GetTSPClient(int Index)
        {
            SBTSPClient.TElCustomTSPClient Result;
            if ((Index >= 0) && (Index < Count))
                Result = FTSPClients[Index] as SBTSPClient.TElCustomTSPClient;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);

            return Result;
        }

        public TElCustomTSPClientList(bool AOwnItems) : base()
        {
            this.FTSPClients = new SBLists.ArrayList();
            this.FOwnItems = AOwnItems;
        }

        /// <summary>
        /// Clear honors FOwnItems, so a non-owning list leaves its clients alive when destroyed.
        /// </summary>
        public override void Destroy()
        {
            this.Clear();
            object tmpFTSPClients = FTSPClients;
            SBUtils.FreeAndNil(ref tmpFTSPClients);
            FTSPClients = (SBLists.ArrayList)tmpFTSPClients;
            base.Destroy();
        }

        /// <summary>
        /// A null client is not stored, and the call returns -1.
        /// </summary>
        public int Add(SBTSPClient.TElCustomTSPClient ATSPClient)
        {
            if (ATSPClient != null) 
                return this.FTSPClients.Add(ATSPClient);
            else
                return -1;
        }

        public void Insert(int Index, SBTSPClient.TElCustomTSPClient ATSPClient)
        {
            this.FTSPClients.Insert(Index, ATSPClient);
        }

        /// <summary>
        /// Removes the slot in either mode, but frees the client only when the list owns it.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                if (FOwnItems) 
                    (this.FTSPClients[Index] as SBTSPClient.TElCustomTSPClient).Free();
                this.FTSPClients.RemoveAt(Index);
            }
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995,  "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// In owning mode each client is freed and its slot nulled first. In either mode the list
        /// ends up empty.
        /// </summary>
        public void Clear()
        {
            if (FOwnItems)
            {
                int __temp0003 = FTSPClients.Count - 1;
                int I = 0;
                if (I <= __temp0003)
                    do
                    {
                        (FTSPClients[I] as SBTSPClient.TElCustomTSPClient).Free();
                        FTSPClients[I] = null;
                        I++;
                    } while (I != __temp0003 + 1);
            }
            this.FTSPClients.Clear();
        }

        public int Count
        {
            get { return GetCount();}
        }

        public bool OwnItems
        { 
            get { return FOwnItems;}
        }

		[System.Runtime.CompilerServices.IndexerName("TSPClients")]
        public SBTSPClient.TElCustomTSPClient this[int Index]
        {
            get { return GetTSPClient(Index); }
        }

    }
    
    /// <summary>
    /// Typed view over the inherited FTimestamps for TElXMLGenericTimestamp items.
    /// </summary>
    public class TElXMLGenericTimestampList : TElXMLCustomTimestampList
    {

        /// <summary>
        /// An out-of-range index raises the bounds error; a stored item of another type comes back
        /// as null from the cast.
        /// </summary>
        protected TElXMLGenericTimestamp GetTimestamp(int Index)
        {
            TElXMLGenericTimestamp Result;
            if ((Index >= 0) && (Index < Count))
                Result = FTimestamps[Index] as TElXMLGenericTimestamp;
            else
                throw new SBXMLDefs.EElXMLAdESError((int)724995, "Index out of bounds ({0}).", Index);

            return Result;
        }

        /// <summary>
        /// A null timestamp is skipped, and the call returns -1.
        /// </summary>
        public int Add(TElXMLGenericTimestamp ATimestamp)
        {
            if (ATimestamp != null)
                return this.FTimestamps.Add(ATimestamp);
            else
                return -1;
        }

        public void Insert(int Index, TElXMLGenericTimestamp ATimestamp)
        {
            this.FTimestamps.Insert(Index, ATimestamp);
        }

        [System.Runtime.CompilerServices.IndexerName("Timestamp")]
        public TElXMLGenericTimestamp this[int Index]
        {
            get { return GetTimestamp(Index); }
        }

    }
    
}

#pragma warning restore 1574,1591
