/*
 * Implements an XML-signature XPath Filter 2.0 transform: an ordered list of filter items, each
 * holding an XPath expression, a set operation (intersect, subtract or union) and its namespace
 * bindings, which can be loaded from and saved to XML. TransformData starts a working node set
 * from the input, evaluates each item's XPath against the whole owner document in list order, and
 * applies that item's operation to the set. The working set lives in two lists: a node in
 * SelectedNodes but not in ExpandedNodes stands for its whole subtree, while an expanded node has
 * its attributes and children listed individually right after it. The surviving nodes are then
 * cloned under a placeholder element to give the output node list, with a parallel array of
 * reference nodes. FCurrentItem is set while each XPath runs so that here() can answer with that
 * item's XMLElement.
 */
namespace SBXMLTransform
{
    using System;

    using SBBaseClasses;
    using SBLists;
    using SBUtils;
    using SBXMLCore;
    using SBXMLDefs;
    using SBXMLPath;
    using SBXMLUtils;
    using SBStrUtils;

    using static SBStrUtils.__Global;
    using static SBXMLUtils.__Global;
    using static SBXMLDefs.__Global;
    using static SBBaseClasses.__Global;
    using static SBXMLTransform.XPathFilterUtils;

    /// <summary>
    /// Owns its filter items and frees them in Delete, Clear and Destroy; items run in the order
    /// they were added or loaded.
    /// </summary>
    public class TElXMLXPathFilter2Transform : TElXMLTransform
    {
        /// <summary>
        /// Operation codes stored in TElXMLXPathFilterItem.Filter; the code only compares them for
        /// equality, never as bit flags.
        /// </summary>
        internal const short X2T_INTERSECT = 1;
        internal const short X2T_SUBTRACT = 2;
        internal const short X2T_UNION = 4;
        /// <summary>
        /// Status code that both node-based TransformData overloads return, whether or not nodes
        /// survive; the actual result is left in FTransformedNodes and FReferenceNodes.
        /// </summary>
        private const short XMLTR_EMPTYDATA = 4;
        private const int ELEMENT_NODE = 1;
        private const int E_XMLINDEXOUTOFBOUNDS = 724995;
        private const int E_XMLINVALIDFILTERSPEC = 725513;
        private const int E_XMLCANTAPPLYTRANSFORM = 725514;

        /// <summary>
        /// Ordered TElXMLXPathFilterItem instances; list order is the order the operations are
        /// applied in.
        /// </summary>
        protected internal ArrayList FItems;
        /// <summary>
        /// Non-null only while one item's XPath is being evaluated, so HandleCustomFunction can
        /// find the element that here() refers to.
        /// </summary>
        protected internal TElXMLXPathFilterItem FCurrentItem;
        /// <summary>
        /// Prefix bindings in scope on the transform element and its ancestors, collected by
        /// LoadFromXML; they supplement each item's own bindings during evaluation.
        /// </summary>
        protected internal TElXMLNamespaceMap FParentNamespaceMap;

        /// <summary>
        /// XPath custom-function callback; it answers only here(), with a one-element list holding
        /// the current item's XMLElement, and leaves List untouched for any other name. An item
        /// gets an XMLElement only through LoadFromXML, SaveToXML or AddEnvelopedSig, so a filter
        /// built in code and never saved fails here.
        /// </summary>
        protected internal void HandleCustomFunction(object Sender, string FunctionName, ref ArrayList List)
        {
            if (FunctionName == "here")
            {
                if ((FCurrentItem == null) || (FCurrentItem.XMLElement == null))
                {
                    throw new EElXMLTransformError(E_XMLINVALIDFILTERSPEC, "Context required for here() function (XPath Filter 2.0 transform is not saved).");
                }
                else
                {
                    List = new ArrayList();

                    List.Add(FCurrentItem.XMLElement);
                }
            }
        }
        /// <summary>
        /// Applies every filter item to the working set in place. The invariant kept throughout is
        /// that a selected node not in ExpandedNodes covers its whole subtree. Intersect and
        /// subtract therefore may first split a covering node into its attributes and children
        /// before removing parts of it.
        /// </summary>
        protected internal void InternalTransformData(TElXMLDOMNode RootNode, TElXMLNodeSet SelectedNodes, TElXMLNodeSet ExpandedNodes)
        {
            TElXMLNodeSet NodeSet = default(TElXMLNodeSet);
            TElXMLXPathFilterItem Filter = default(TElXMLXPathFilterItem);
            int i = default;
            int j = default;
            int k = default;

            var with_1 = default(WithBlock_1);
            with_1.SelectedNodes = SelectedNodes;
            with_1.ExpandedNodes = ExpandedNodes;
            int stop = FItems.Count - 1;
            for (i = 0; i <= stop; i++)
            {
                Filter = FItems[i] as TElXMLXPathFilterItem;
                FCurrentItem = Filter;
                // Builds a fresh map per item, with the item's own bindings added first and the
                // parent-context bindings second, and frees it right after the selection.
                TElXMLNamespaceMap map = new TElXMLNamespaceMap();
                try
                {
                    map.Add(Filter.NamespaceMap, true);
                    map.Add(FParentNamespaceMap, false);
                    // RootNode is the owner document, so the XPath selects from the whole
                    // document; the input set only restricts the outcome through intersect, or is
                    // widened by union.
                    NodeSet = __Global.SelectNodes(RootNode, Filter.XPath, map, new TSBXPathCustomFunctionEvent(HandleCustomFunction));
                }
                finally
                {
                    map = FreeAndNil(ref map);
                }
                // Cleared straight after selection because here() is only needed during
                // evaluation.
                FCurrentItem = null;
                // A null result means nothing was selected. Intersecting with nothing empties the
                // working set, while subtract and union leave it unchanged.
                if (NodeSet == null)
                {
                    if (Filter.Filter == X2T_INTERSECT)
                    {
                        with_1.SelectedNodes.Clear();
                        with_1.ExpandedNodes.Clear();
                    }
                    continue;
                }
                try
                {
                    if (Filter.Filter == X2T_INTERSECT)
                    {
                        j = 0;
                        while (j < with_1.SelectedNodes.Count)
                        {
                            // A selected node survives if it, or any ancestor, is in NodeSet; for
                            // an attribute the climb starts at its owner element, because an
                            // attribute is not a child of that element.
                            if (!NodeSet.HasNode(with_1.SelectedNodes[j]) && !NodeInNodesExpandedButNotSelected(ref with_1, NodeSet, (with_1.SelectedNodes[j] as TElXMLDOMAttr)?.OwnerElement ?? with_1.SelectedNodes[j].ParentNode))
                            {
                                // An expanded node's parts are already listed after it and are
                                // checked on their own. A covering node is split instead, so that
                                // descendants which are in NodeSet can survive: for example, an
                                // element holding two text children, one selected by the XPath,
                                // gets both children inserted after it, and then only the
                                // unselected one is deleted when its turn comes.
                                k = with_1.ExpandedNodes.IndexOf(with_1.SelectedNodes[j]);
                                if (k >= 0)
                                {
                                    with_1.ExpandedNodes.Delete(k);
                                }
                                else
                                {
                                    AddNodeChildrenToSelectedNodes(ref with_1, with_1.SelectedNodes[j], false);
                                }
                                // j is not advanced, because deleting the node moves its first
                                // inserted part, or the next node, into slot j.
                                with_1.SelectedNodes.Delete(j);
                            }
                            else
                            {
                                j++;
                            }
                        }
                    }
                    else if (Filter.Filter == X2T_UNION)
                    {
                        int stop1 = NodeSet.Count - 1;
                        for (j = 0; j <= stop1; j++)
                        {
                            // A node is added only if it is not already listed and its parent is
                            // not covered by a subtree-selecting ancestor; otherwise it is already
                            // included.
                            if (!with_1.SelectedNodes.HasNode(NodeSet[j]) && !NodeExpanded(ref with_1, NodeSet[j].ParentNode))
                            {
                                // GetMostDeep returns the list index of the nearest selected
                                // preceding sibling, climbing through ancestors' preceding
                                // siblings, so the node is inserted right after it; -1 when none
                                // is found places it at the front.
                                with_1.SelectedNodes.Insert(GetMostDeep(ref with_1, NodeSet[j]) + 1, NodeSet[j]);
                            }
                        }
                    }
                    else if (Filter.Filter == X2T_SUBTRACT)
                    {
                        int stop2 = NodeSet.Count - 1;
                        for (j = 0; j <= stop2; j++)
                        {
                            k = with_1.SelectedNodes.IndexOf(NodeSet[j]);
                            // When the node is not found at a positive index, selected ancestors
                            // that cover it are split down to its level, so the node itself
                            // becomes listed and can then be removed individually.
                            if ((k <= 0) && AddAncestorsChildrenToSelectedNodes(ref with_1, NodeSet[j].ParentNode))
                            {
                                k = with_1.SelectedNodes.IndexOf(NodeSet[j]);
                            }
                            // Deleting a covering node removes its whole subtree. Deleting an
                            // expanded node also has to delete the parts listed after it, which
                            // DeleteNodeChildrenFromSelectedNodes does recursively.
                            if (k >= 0)
                            {
                                with_1.SelectedNodes.Delete(k);
                                k = with_1.ExpandedNodes.IndexOf(NodeSet[j]);
                                if (k >= 0)
                                {
                                    with_1.ExpandedNodes.Delete(k);
                                    DeleteNodeChildrenFromSelectedNodes(ref with_1, NodeSet[j]);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    NodeSet = FreeAndNil(ref NodeSet);
                }
            }
        }

        /// <summary>
        /// Turns the working set into output. Each top-level node (not an attribute, and whose
        /// parent is not in the set) is cloned, pruned by GetAttributesWithChildren, and appended
        /// under a container element. Its reference node is recorded at the matching position of
        /// ReferenceNodeList, appending to any entries already there. Example: 2 existing
        /// references and 3 input nodes, of which 1 is top-level, grow the array to 5 and then trim
        /// it to 3.
        /// </summary>
        protected internal void ConvertNodesToListInternal(TElXMLNodeSet Nodes, TElXMLNodeSet ExpandedNodes, TElXMLDOMNode[] ReferenceNodes, ref TElXMLDOMNodeList NodeList, ref TElXMLDOMNode[] ReferenceNodeList)
        {
            TElXMLDOMNode N = default;
            TElXMLDOMNode RootNode = default;
            int Index = default;
            int FinalCnt = default;

            var with_2 = default(WithBlock_2);
            // 1. Build NodeList & ReferenceNodeList
            with_2.ExpandedNodes = ExpandedNodes;
            with_2.Nodes = Nodes;
            if ((with_2.Nodes != null) && (with_2.Nodes.Count > 0))
            {
                // Existing references are kept, and new ones are written from index FinalCnt
                // onward.
                FinalCnt = (ReferenceNodeList != null) ? ReferenceNodeList.Length : 0;
                if (FinalCnt == 0)
                {
                    ReferenceNodeList = new TElXMLDOMNode[with_2.Nodes.Count];
                }
                else
                {
                    XPathFilterUtils.SetLength(ref ReferenceNodeList, FinalCnt + with_2.Nodes.Count);
                }

                // When a list already exists, new clones go under the same container that holds
                // its first node.
                if (NodeList != null)
                {
                    RootNode = NodeList.GetFirstNode().ParentNode;
                }
                else
                {
                    // The container is an element named with a single space; TransformData drops
                    // nodes of exactly this name from its input so such containers never reach the
                    // output.
                    RootNode = with_2.Nodes[0].OwnerDocument.CreateElement(" ");
                    NodeList = new TElXMLDOMNodeList(RootNode, true);
                }
                int stop = with_2.Nodes.Count - 1;
                for (Index = 0; Index <= stop; Index++)
                {
                    N = with_2.Nodes[Index];
                    // Attributes and nodes whose parent is in the set are skipped here, because
                    // they are reached through their parent's clone.
                    if (!(N is TElXMLDOMAttr) && !with_2.Nodes.HasNode(N.ParentNode))
                    {
                        if (ReferenceNodes != null)
                        {
                            // ReferenceNodes is indexed by position in Nodes, so callers must pass
                            // an array at least as long as Nodes.
                            ReferenceNodeList[FinalCnt] = ReferenceNodes[Index];
                        }
                        else
                        {
                            ReferenceNodeList[FinalCnt] = N.ParentNode;
                        }
                        FinalCnt++;

                        RootNode.AppendChild(GetAttributesWithChildren(ref with_2, N));
                    }
                }
                // Shrinks the array to the entries actually written, dropping the slots reserved
                // for skipped nodes.
                XPathFilterUtils.SetLength(ref ReferenceNodeList, FinalCnt);
            }
        }
        /// <summary>
        /// Detects here() by a plain substring search for the exact text "here()" in each item's
        /// XPath; whitespace before the parenthesis would not match.
        /// </summary>
        protected internal bool ExpressionHasHereFunction()
        {
            TElXMLXPathFilterItem E;
            int Index;
            int S;

            int stop = FItems.Count - 1;
            for (Index = 0; Index <= stop; Index++)
            {
                E = FItems[Index] as TElXMLXPathFilterItem;
                S = StringIndexOf(E.XPath, "here()");
                if (S >= 0)
                {
                    return true;
                }
            }
            return false;
        }
        protected internal int GetCount()
        {
            int result = FItems.Count;
            return result;
        }
        /// <summary>
        /// Range-checked access; an index outside 0..Count-1 raises EElXMLTransformError instead of
        /// returning null.
        /// </summary>
        protected internal TElXMLXPathFilterItem GetFilter(int Index)
        {
            TElXMLXPathFilterItem result;
            if ((Index >= 0) && (Index < Count))
            {
                result = FItems[Index] as TElXMLXPathFilterItem;
            }
            else
            {
                throw new EElXMLTransformError(E_XMLINDEXOUTOFBOUNDS, "Index out of bounds ({0}).", Index);
            }
            return result;
        }

        /// <summary>
        /// Copies the transform: each item is cloned and the parent namespace bindings are
        /// re-added. The source XMLElement is shared by reference rather than copied.
        /// </summary>
        protected internal override TElXMLTransform Clone()
        {
            int I;
            TElXMLXPathFilter2Transform filterTransform;
            TElXMLTransform result;
            filterTransform = new TElXMLXPathFilter2Transform();
            filterTransform.XMLElement = FXMLElement;
            filterTransform.FTransformAlgorithmURI = FTransformAlgorithmURI;
            int stop = FItems.Count - 1;
            for (I = 0; I <= stop; I++)
            {
                filterTransform.FItems.Add((FItems[I] as TElXMLXPathFilterItem).Clone());
            }
            int stop1 = FParentNamespaceMap.Count - 1;
            for (I = 0; I <= stop1; I++)
            {
                filterTransform.FParentNamespaceMap.AddNamespace(FParentNamespaceMap[I], FParentNamespaceMap.get_URI(I));
            }
            result = filterTransform;
            return result;
        }
        /// <summary>
        /// Merges an enveloped-signature transform into this one as an extra subtract item, but
        /// only when some item already uses here(); otherwise, or for any other transform type, it
        /// returns false and nothing changes.
        /// </summary>
        protected internal override bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
        {
            bool result;
            if (Transform is TElXMLEnvelopedSignatureTransform)
            {
                if (!ExpressionHasHereFunction())
                {
                    result = false;
                    return result;
                }
                // Concat
                if (ReverseOrder)
                {
                    // ReverseOrder puts the subtract step first, so it runs before the existing
                    // filters; otherwise it runs after all of them. The item keeps the other
                    // transform's element, and here() resolves to that element.
                    AddEnvelopedSig(0, Transform.XMLElement);
                }
                else
                {
                    AddEnvelopedSig(FItems.Count, Transform.XMLElement);
                }
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public TElXMLXPathFilter2Transform()
        {
            FTransformProperties = new TElSet(new object[] { (short)1, (short)2 });
            FItems = new ArrayList();
            FParentNamespaceMap = new TElXMLNamespaceMap();
        }

        /// <summary>
        /// Clear runs first, so every item is freed before the list holding them is released.
        /// </summary>
        public override void Destroy()
        {
            Clear();
            FItems = FreeAndNil(ref FItems);
            FParentNamespaceMap = FreeAndNil(ref FParentNamespaceMap);
            base.Destroy();
        }

        public override string GetDefaultTransformAlgorithmURI()
        {
            string result = xmlXPathFilter2.DefaultVersion;
            return result;
        }
        public override bool IsTransformAlgorithmSupported(string Algorithm)
        {
            bool result = xmlXPathFilter2.IsEqual(Algorithm);
            return result;
        }
        public override TElXMLTransform CreateInstance()
        {
            TElXMLTransform result = new TElXMLXPathFilter2Transform();
            return result;
        }
        /// <summary>
        /// Takes ownership of AFilter, which is later freed by Delete or Clear; a null filter is
        /// ignored and reported as -1.
        /// </summary>
        public int Add(TElXMLXPathFilterItem AFilter)
        {
            int result;
            if (AFilter != null)
            {
                result = FItems.Add(AFilter);
            }
            else
            {
                result = -1;
            }
            return result;
        }
        /// <summary>
        /// Frees the item before removing it, so callers must not keep using a reference to it.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                (FItems[Index] as TElXMLXPathFilterItem).Free();
                FItems.RemoveAt(Index);
            }
            else
            {
                throw new EElXMLTransformError(E_XMLINDEXOUTOFBOUNDS, "Index out of bounds ({0}).", Index);
            }
        }
        /// <summary>
        /// Frees every item and replaces the parent namespace map with an empty one, so bindings
        /// from an earlier LoadFromXML do not carry over.
        /// </summary>
        public override void Clear()
        {
            int i = default;

            base.Clear();

            int stop = FItems.Count - 1;
            for (i = 0; i <= stop; i++)
            {
                (FItems[i] as TElXMLXPathFilterItem).Free();
                FItems[i] = null;
            }
            FItems.Clear();
            FParentNamespaceMap = FreeAndNil(ref FParentNamespaceMap);
            FParentNamespaceMap = new TElXMLNamespaceMap();
        }
        /// <summary>
        /// Reads every XPath child element of the transform element as one filter item, then
        /// collects prefix bindings from the transform element and all its ancestors into
        /// FParentNamespaceMap for later XPath evaluation.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLXPathFilterItem Item;
            TElXMLDOMNode N;
            TElXMLDOMElement El;
            string Filter = null;
            string URI = null;
            string Prefix = null;
            int i;

            base.LoadFromXML(Element);
            try
            {
                N = Element.FirstChild;
                while (N != null)
                {
                    // Only element children named XPath count, in one of three accepted namespace
                    // URIs; any other child is skipped without an error.
                    if ((N.NodeType == ELEMENT_NODE) && (N.LocalName == "XPath") &&
                         ((N.NamespaceURI == "http://www.w3.org/2002/06/xmldsig-filter2") || (N.NamespaceURI == "http://www.w3.org/2002/04/xmldsig-filter2") || (N.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")))
                    {
                        El = N as TElXMLDOMElement;
                        Item = new TElXMLXPathFilterItem();
                        Item.XMLElement = El;
                        // The element is kept as the item's here() context, and the expression
                        // text is trimmed of surrounding whitespace.
                        Item.XPath = StringTrim(GetStrictTextFromXMLElement(El));
                        Filter = El["Filter"];
                        // The attribute is matched case-insensitively after trimming; any other
                        // value, including "union" or a missing attribute, gives X2T_UNION.
                        Filter = StringToLowerInvariant(StringTrim(Filter));
                        if (Filter == "intersect")
                        {
                            Item.Filter = X2T_INTERSECT;
                        }
                        else if (Filter == "subtract")
                        {
                            Item.Filter = X2T_SUBTRACT;
                        }
                        else
                        {
                            Item.Filter = X2T_UNION;
                        }
                        int stop = El.Attributes.Count - 1;
                        for (i = 0; i <= stop; i++)
                        {
                            if (El.Attributes[i].Prefix == "xmlns")
                            {
                                Prefix = El.Attributes[i].LocalName;
                                URI = El.Attributes[i].NodeValue;
                                // For an xmlns-prefixed attribute with an empty local name, the
                                // element's own prefix and namespace are bound instead; a binding
                                // whose prefix is still empty is skipped.
                                if (string.IsNullOrEmpty(Prefix))
                                {
                                    Prefix = El.Prefix;
                                    URI = El.NamespaceURI;
                                }
                                if (!string.IsNullOrEmpty(Prefix))
                                {
                                    Item.NamespaceMap.AddNamespace(Prefix, URI);
                                }
                            }
                        }
                        FItems.Add(Item);
                    }
                    N = N.NextSibling;
                }
                // Walks from the transform element up to the root, so the nearest declaration of a
                // prefix is seen first.
                N = Element;
                while (N != null)
                {
                    // XPath parent context
                    if (N.NodeType == ELEMENT_NODE)
                    {
                        El = N as TElXMLDOMElement;
                        int stop1 = El.Attributes.Count - 1;
                        for (i = 0; i <= stop1; i++)
                        {
                            if (El.Attributes[i].Prefix == "xmlns")
                            {
                                Prefix = El.Attributes[i].LocalName;
                                URI = El.Attributes[i].NodeValue;
                                // A prefix already mapped keeps its first, innermost URI; outer
                                // declarations of the same prefix are ignored.
                                if (!string.IsNullOrEmpty(Prefix) && ((FParentNamespaceMap.FindNamespace(Prefix) == null) || (FParentNamespaceMap.FindNamespace(Prefix).Length == 0)))
                                {
                                    FParentNamespaceMap.AddNamespace(Prefix, URI);
                                }
                            }
                        }
                    }
                    N = N.ParentNode;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref Filter);
                SBUtils.__Global.ReleaseString(ref URI);
                SBUtils.__Global.ReleaseString(ref Prefix);
            }
        }
        /// <summary>
        /// Writes one XPath element per item after the base element is built, and stores each new
        /// element as the item's XMLElement, which gives here() a context from then on.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLXPathFilterItem Item;
            TElXMLDOMElement El;
            int I;
            string Filter = null;
            string Prefix = null;
            TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
            try
            {
                int stop = FItems.Count - 1;
                for (int Index = 0; Index <= stop; Index++)
                {
                    Item = FItems[Index] as TElXMLXPathFilterItem;
                    El = Document.CreateElementNS("http://www.w3.org/2002/06/xmldsig-filter2", "XPath");
                    Item.XMLElement = El;
                    if (Item.Filter == X2T_INTERSECT)
                    {
                        Filter = "intersect";
                    }
                    else if (Item.Filter == X2T_SUBTRACT)
                    {
                        Filter = "subtract";
                    }
                    else
                    {
                        Filter = "union";
                    }
                    El["Filter"] = Filter;
                    int stop1 = Item.NamespaceMap.Count - 1;
                    for (I = 0; I <= stop1; I++)
                    {
                        Prefix = Item.NamespaceMap[I];
                        // Empty prefixes and the reserved xml prefix are not written as xmlns
                        // declarations.
                        if (!string.IsNullOrEmpty(Prefix) && (Prefix != "xml"))
                        {
                            El.SetAttributeNS("", "xmlns:" + Prefix, Item.NamespaceMap.get_URI(I));
                        }
                    }
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, result, El, Item.XPath, 0);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref Filter);
                SBUtils.__Global.ReleaseString(ref Prefix);
            }
            return result;
        }
        /// <summary>
        /// Parses the bytes into FLoadedDocument, replacing any previous one, and filters from its
        /// document element with no reference node.
        /// </summary>
        public override short TransformData(byte[] Data)
        {
            ClearData();
            try
            {
                FLoadedDocument = FreeAndNil(ref FLoadedDocument);
                FLoadedDocument = __Global.LoadDocumentFromData(Data);
                return TransformData(FLoadedDocument.DocumentElement, null);
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides whether the original exception is rethrown;
                // otherwise it is wrapped as an EElXMLTransformError carrying the original
                // message.
                if (DefaultExceptionHandler(E, ""))
                    throw;
                throw new EElXMLTransformError(E_XMLCANTAPPLYTRANSFORM, "Cann't apply {0} transform to binary data. ({1})", "XPath Filter2", E.Message);
            }
        }
        /// <summary>
        /// Starts the working set with Node alone, so it covers Node's whole subtree. It filters
        /// against Node's owner document and then builds FTransformedNodes and FReferenceNodes.
        /// </summary>
        public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
        {
            TElXMLNodeSet SelectedNodes = default;
            TElXMLNodeSet ExpandedNodes = default;
            TElXMLDOMNode[] nodes = default;
            int i = default;
            short result;
            ClearData();
            if (Node == null)
            {
                return XMLTR_EMPTYDATA;
            }
            result = XMLTR_EMPTYDATA;
            SelectedNodes = new TElXMLNodeSet(false);
            ExpandedNodes = new TElXMLNodeSet(false);
            try
            {
                SelectedNodes.Add(Node);
                InternalTransformData(Node.OwnerDocument, SelectedNodes, ExpandedNodes);
                // Runs backward so that deleting at i does not shift entries not yet checked.
                for (i = SelectedNodes.Count - 1; i >= 0; i--)
                {
                    if ((SelectedNodes[i] is TElXMLDOMDocument) || (SelectedNodes[i] is TElXMLDOMDocumentType) ||
                        ((SelectedNodes[i] is TElXMLDOMElement) && (SelectedNodes[i].NodeName == " ")))
                    {
                        SelectedNodes.Delete(i);
                    }
                }
                // Create temporary NodeList
                nodes = new TElXMLDOMNode[SelectedNodes.Count];
                for (i = 0; i < SelectedNodes.Count; i++)
                {
                    // Node itself maps to the caller's Reference when one is given; every other
                    // survivor, such as a node added by union, maps to its own parent.
                    if (SelectedNodes[i] == Node && Reference != null)
                    {
                        nodes[i] = Reference;
                    }
                    else
                    {
                        nodes[i] = SelectedNodes[i].ParentNode;
                    }
                }
                ConvertNodesToListInternal(SelectedNodes, ExpandedNodes, nodes, ref FTransformedNodes, ref FReferenceNodes);
            }
            finally
            {
                SelectedNodes = FreeAndNil(ref SelectedNodes);
                ExpandedNodes = FreeAndNil(ref ExpandedNodes);
                if (nodes != null)
                {
                    XPathFilterUtils.SetLength(ref nodes, 0);
                }
                nodes = null;
            }
            return result;
        }

        /// <summary>
        /// Same flow as the single-node overload, but every node of the input list starts as a
        /// subtree-covering entry, and references come from the Reference array by input position.
        /// </summary>
        public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
        {
            TElXMLNodeSet SelectedNodes = default;
            TElXMLNodeSet ExpandedNodes = default;
            TElXMLDOMNode[] nodes = default;
            TElXMLDOMNode Node = default;
            TElXMLDOMNode N = default;
            int i = default;
            int j = default;
            int p = default;
            short result;
            ClearData();
            if (Nodes == null || Nodes.GetFirstNode() == null)
            {
                return XMLTR_EMPTYDATA;
            }
            result = XMLTR_EMPTYDATA;
            SelectedNodes = new TElXMLNodeSet(false);
            ExpandedNodes = new TElXMLNodeSet(false);
            try
            {
                Node = Nodes.GetFirstNode();
                // Walks the input list through GetFirstNode/GetNextNode to fill the initial
                // working set in list order.
                while (Node != null)
                {
                    SelectedNodes.Add(Node);
                    Node = Nodes.GetNextNode(Node);
                }
                InternalTransformData(Nodes[0].OwnerDocument, SelectedNodes, ExpandedNodes);
                for (i = SelectedNodes.Count - 1; i >= 0; i--)
                {
                    if ((SelectedNodes[i] is TElXMLDOMDocument) || (SelectedNodes[i] is TElXMLDOMDocumentType) ||
                        ((SelectedNodes[i] is TElXMLDOMElement) && (SelectedNodes[i].NodeName == " ")))
                    {
                        SelectedNodes.Delete(i);
                    }
                }
                // Create temporary NodeList
                nodes = new TElXMLDOMNode[SelectedNodes.Count];
                for (j = 0; j < SelectedNodes.Count; j++)
                {
                    N = SelectedNodes[j];

                    // Linear search for the survivor's position in the input list. For an input of
                    // [A, B] with references [RA, RB], a surviving B gets RB, while a node added
                    // by union is not found and gets its parent.
                    p = -1;
                    i = 0;
                    Node = Nodes.GetFirstNode();
                    while (Node != null)
                    {
                        if (Node == N)
                        {
                            p = i;
                            break;
                        }

                        Node = Nodes.GetNextNode(Node);
                        i++;
                    }

                    if (p >= 0 && Reference != null)
                    {
                        nodes[j] = Reference[p];
                    }
                    else
                    {
                        nodes[j] = N.ParentNode;
                    }
                }
                ConvertNodesToListInternal(SelectedNodes, ExpandedNodes, nodes, ref FTransformedNodes, ref FReferenceNodes);
            }
            finally
            {
                SelectedNodes = FreeAndNil(ref SelectedNodes);
                ExpandedNodes = FreeAndNil(ref ExpandedNodes);
                // Array.Resize on a null array creates an empty one, so this is also fine when an
                // exception hit before nodes was allocated.
                XPathFilterUtils.SetLength(ref nodes, 0);
                nodes = null;
            }
            return result;
        }


        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Filter")]
        public TElXMLXPathFilterItem this[int index]
        {
            get
            {
                return GetFilter(index);
            }
        }


        /// <summary>
        /// Class-reference object that reports the concrete type and creates new instances, with a
        /// single shared Instance.
        /// </summary>
        public class MetaClass : TElXMLTransform.MetaClass
        {
            public static readonly MetaClass Instance;

            static MetaClass()
            {
                Instance = new SBXMLTransform.TElXMLXPathFilter2Transform.MetaClass();
            }

            protected MetaClass() { }

            public override Type ActualType()
            {
                return typeof(TElXMLXPathFilter2Transform);
            }

            public override object @new()
            {
                return new TElXMLXPathFilter2Transform();
            }
        }

        public override TElXMLTransform.MetaClass GetMetaClass() => MetaClass.Instance;

		/// <summary>
		/// Carries the two working-set lists that the static set-operation helpers change, passed
		/// by ref together.
		/// </summary>
		private struct WithBlock_1
		{
			public TElXMLNodeSet SelectedNodes;
			public TElXMLNodeSet ExpandedNodes;
		}

		/// <summary>
		/// Carries the final node set and its expanded subset for the recursive cloning in
		/// GetAttributesWithChildren.
		/// </summary>
		private struct WithBlock_2
		{
			public TElXMLNodeSet ExpandedNodes;
			public TElXMLNodeSet Nodes;
		}

		/// <summary>
		/// Lists T's attributes and then its children in SelectedNodes, directly after T and in
		/// document order, and optionally marks T as expanded. T must already be listed, or the
		/// inserts start at index 0.
		/// </summary>
		private static void AddNodeChildrenToSelectedNodes(ref WithBlock_1 _with, TElXMLDOMNode T, bool MarkExpanded)
        {
            int i = default;
            int k = -1;
            if (T.NodeType == ELEMENT_NODE)
            {
                if ((T.Attributes != null) && (T.Attributes.Count > 0))
                {
                    // Attributes go at k+1, k+2 and so on. With T at index 3 and two attributes,
                    // they land at 4 and 5, and the children then go from 6 onward.
                    k = _with.SelectedNodes.IndexOf(T);
                    if (MarkExpanded)
                    {
                        _with.ExpandedNodes.Add(T);
                        MarkExpanded = false;
                    }
                    int stop = T.Attributes.Count - 1;
                    for (i = 0; i <= stop; i++)
                    {
                        k++;
                        _with.SelectedNodes.Insert(k, T.Attributes[i]);
                    }
                }
            }

            // k is still negative only when no attributes were inserted; T is then located so the
            // children follow it directly, and T is marked expanded only when it has children.
            if ((T.FirstChild != null) && (k < 0))
            {
                k = _with.SelectedNodes.IndexOf(T);
                if (MarkExpanded)
                {
                    _with.ExpandedNodes.Add(T);
                }
            }

            T = T.FirstChild;
            while (T != null)
            {
                k++;
                _with.SelectedNodes.Insert(k, T);
                T = T.NextSibling;
            }
        }
        /// <summary>
        /// Removes the parts of an expanded node that are listed after it, recursing into any part
        /// that is itself expanded; non-expanded parts need no recursion because they stand for
        /// their own subtree.
        /// </summary>
        private static void DeleteNodeChildrenFromSelectedNodes(ref WithBlock_1 _with, TElXMLDOMNode N)
        {
            int Index;
            int i;
            if (N.NodeType == ELEMENT_NODE)
            {
                if ((N.Attributes != null) && (N.Attributes.Count > 0))
                {
                    int stop = N.Attributes.Count - 1;
                    for (i = 0; i <= stop; i++)
                    {
                        Index = _with.SelectedNodes.IndexOf(N.Attributes[i]);
                        if (Index >= 0)
                        {
                            _with.SelectedNodes.Delete(Index);
                        }
                        Index = _with.ExpandedNodes.IndexOf(N.Attributes[i]);
                        if (Index >= 0)
                        {
                            _with.ExpandedNodes.Delete(Index);
                            DeleteNodeChildrenFromSelectedNodes(ref _with, N.Attributes[i]);
                        }
                    }
                }
            }
            N = N.FirstChild;
            while (N != null)
            {
                Index = _with.SelectedNodes.IndexOf(N);
                if (Index >= 0)
                {
                    _with.SelectedNodes.Delete(Index);
                }
                Index = _with.ExpandedNodes.IndexOf(N);
                if (Index >= 0)
                {
                    _with.ExpandedNodes.Delete(Index);
                    DeleteNodeChildrenFromSelectedNodes(ref _with, N);
                }
                N = N.NextSibling;
            }
        }
        /// <summary>
        /// Climbs from T to the nearest selected node; the result is true when that node is not
        /// expanded, meaning T already lies inside a covered subtree. It is false when the nearest
        /// selected node is expanded, or when there is no selected ancestor.
        /// </summary>
        private static bool NodeExpanded(ref WithBlock_1 _with, TElXMLDOMNode T)
        {
            bool result = false;
            if (T == null)
            {
                return result;
            }

            if (_with.SelectedNodes.HasNode(T))
            {
                result = !_with.ExpandedNodes.HasNode(T);
            }
            else
            {
                result = NodeExpanded(ref _with, T.ParentNode);
            }
            return result;
        }
        /// <summary>
        /// True when T or any of its ancestors is in NodeSet. The working-set argument is only
        /// passed through the recursion.
        /// </summary>
        private static bool NodeInNodesExpandedButNotSelected(ref WithBlock_1 _with, TElXMLNodeSet NodeSet, TElXMLDOMNode T)
        {
            bool result = false;
            if (T == null)
            {
                return result;
            }

            if (NodeSet.HasNode(T))
            {
                result = true;
            }
            else
            {
                result = NodeInNodesExpandedButNotSelected(ref _with, NodeSet, T.ParentNode);
            }

            return result;
        }
        /// <summary>
        /// Finds the nearest selected ancestor-or-self of T and expands each level from there down
        /// to T, so T's children become listed individually. It returns false when no ancestor is
        /// selected or a level is already expanded, since then there is no covering node to split.
        /// </summary>
        private static bool AddAncestorsChildrenToSelectedNodes(ref WithBlock_1 _with, TElXMLDOMNode T)
        {
            bool result = false;
            if (T == null)
            {
                return result;
            }

            if (!_with.SelectedNodes.HasNode(T))
            {
                result = AddAncestorsChildrenToSelectedNodes(ref _with, T.ParentNode);
                if (!result)
                {
                    return result;
                }
            }

            if (_with.ExpandedNodes.HasNode(T))
            {
                result = false;
            }
            else
            {
                // Splitting a level lists T's children, so the recursive caller one level down
                // finds its own node selected and can split it too.
                AddNodeChildrenToSelectedNodes(ref _with, T, true);
                result = true;
            }

            return result;
        }
        /// <summary>
        /// Checks T's preceding siblings from nearest to farthest and returns the first one's index
        /// in SelectedNodes; if none is listed, it repeats from T's parent, and returns -1 above
        /// the root.
        /// </summary>
        private static int GetMostDeep(ref WithBlock_1 _with, TElXMLDOMNode T)
        {
            int result = -1;
            if (T == null)
            {
                return result;
            }

            while (T.PreviousSibling != null)
            {
                result = _with.SelectedNodes.IndexOf(T.PreviousSibling);
                if (result >= 0)
                {
                    return result;
                }
                else
                {
                    T = T.PreviousSibling;
                }
            }
            result = GetMostDeep(ref _with, T.ParentNode);
            return result;
        }
        /// <summary>
        /// Clones Node for output. A covering node is deep-cloned whole. An expanded node is
        /// shallow-cloned, stripped of attributes that are not in the set, and given recursively
        /// pruned clones of only those children that are in the set.
        /// </summary>
        private static TElXMLDOMNode GetAttributesWithChildren(ref WithBlock_2 _with, TElXMLDOMNode Node)
        {
            TElXMLDOMNode T = default;
            TElXMLDOMNode Sub = default;
            TElXMLDOMNode result;
            if (!_with.ExpandedNodes.HasNode(Node))
            {
                result = Node.CloneNode(true);
            }
            else
            {
                result = Node.CloneNode(false);
                if ((Node.Attributes != null) && (result is TElXMLDOMElement))
                {
                    // Runs backward over the source attributes and removes unselected ones from
                    // the clone by name.
                    for (int i = Node.Attributes.Count - 1; i >= 0; i--)
                    {
                        if (!_with.Nodes.HasNode(Node.Attributes[i]))
                        {
                            (result as TElXMLDOMElement).RemoveAttribute(Node.Attributes[i].NodeName);
                        }
                    }
                }
                T = Node.FirstChild;
                while (T != null)
                {
                    if (_with.Nodes.HasNode(T))
                    {
                        Sub = GetAttributesWithChildren(ref _with, T);
                        result.AppendChild(Sub, true);
                    }
                    T = T.NextSibling;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Adds a subtract item that removes the nearest Signature ancestor of here(), binding the
        /// dsig prefix itself. XMLElement supplies the here() context, and an Index at or beyond
        /// Count appends, so 0 makes the item run first.
        /// </summary>
        public void AddEnvelopedSig(int Index, TElXMLDOMElement XMLElement)
        {
            var Item = new TElXMLXPathFilterItem();
            Item.XPath = "here()/ancestor::dsig:Signature[1]";
            Item.Filter = X2T_SUBTRACT;
            Item.NamespaceMap.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#");
            Item.XMLElement = XMLElement;
            if (Index < FItems.Count)
                FItems.Insert(Index, Item);
            else
                FItems.Add(Item);
        }
    }

    /// <summary>
    /// One filter step: an XPath expression, its operation code, the prefix bindings declared on
    /// its element, and that element as the here() context.
    /// </summary>
    public class TElXMLXPathFilterItem : TSBDisposableBase
    {
        protected internal TElXMLNamespaceMap FNamespaceMap;
        protected internal string FXPath;
        protected internal short FFilter;
        protected internal TElXMLDOMElement FXMLElement;

        /// <summary>
        /// Copies the expression, operation and bindings into a new item; the XML element is
        /// shared, not cloned.
        /// </summary>
        protected internal TElXMLXPathFilterItem Clone()
        {
            TElXMLXPathFilterItem Source = this;
            int I;
            TElXMLXPathFilterItem result = new TElXMLXPathFilterItem();
            result.FXPath = Source.FXPath;
            result.FXMLElement = FXMLElement;
            result.FFilter = Source.FFilter;
            int stop = Source.NamespaceMap.Count - 1;
            for (I = 0; I <= stop; I++)
            {
                result.NamespaceMap.AddNamespace(Source.NamespaceMap[I], Source.NamespaceMap.get_URI(I));
            }
            return result;
        }

        /// <summary>
        /// A new item defaults to intersect with an empty expression and no context element.
        /// </summary>
        public TElXMLXPathFilterItem()
        {
            FNamespaceMap = new TElXMLNamespaceMap();
            FXPath = EmptyXMLString;
            FXMLElement = null;
            FFilter = TElXMLXPathFilter2Transform.X2T_INTERSECT;
        }

        /// <summary>
        /// Frees the namespace map but only drops the element reference, because the element
        /// belongs to its document.
        /// </summary>
        public override void Destroy()
        {
            FNamespaceMap = FreeAndNil(ref FNamespaceMap);
            SBUtils.__Global.ReleaseString(ref FXPath);
            FXMLElement = null;
            base.Destroy();
        }

        public short Filter
        {
            set
            {
                FFilter = value;
            }

            get
            {
                return FFilter;
            }
        }

        public TElXMLNamespaceMap NamespaceMap
        {
            get
            {
                return FNamespaceMap;
            }
        }
        public string XPath
        {
            set
            {
                FXPath = value;
            }

            get
            {
                return FXPath;
            }
        }
        public TElXMLDOMElement XMLElement
        {
            set
            {
                FXMLElement = value;
            }

            get
            {
                return FXMLElement;
            }
        }
    }

    /// <summary>
    /// Generic adapters over the library's object-typed FreeAndNil and over array resizing.
    /// </summary>
    internal static class XPathFilterUtils
    {
        /// <summary>
        /// Passes the reference through an object variable because the library call takes object by
        /// ref, then writes back whatever that call leaves and returns it for assignment.
        /// </summary>
        internal static T FreeAndNil<T>(ref T Obj) where T : class
        {
            object o = Obj;
            SBUtils.__Global.FreeAndNil(ref o);
            Obj = (T)o;
            return Obj;
        }

        /// <summary>
        /// Array.Resize keeps existing entries, fills growth with nulls and drops entries past
        /// Length.
        /// </summary>
        internal static void SetLength<T>(ref T[] Arr, int Length)
        {
            System.Array.Resize(ref Arr, Length);
        }
    }
}
