/*
 * Holds the shared pieces of the XML transform layer: result-kind and property constants, message
 * strings, and a process-wide registry of transform objects. The registry list is read under
 * WaitToRead and changed under WaitToWrite on one TElSharedResource. Initialize fills the registry
 * once with the built-in transforms. The data helpers load a DOM document from bytes and wrap
 * nodes in node lists under a synthetic element whose name is a single space. They also select
 * node sets with XPath, turn node sets into node lists with parallel reference-node arrays, and
 * canonicalize a node or node list into UTF-8 bytes.
 */
using SBSharedResource;
using SBStrUtils;
using SBXMLCore;
using SBConstants;
using SBXMLPath;
using SBUtils;
using SBXMLDefs;
using SBXMLEnc;

namespace SBXMLTransform
{
    using System;
    using System.Collections;
    using System.IO;

    // Types

    public class __Global 
    {
        /// <summary>
        /// These are the values returned by the TransformData overloads, telling the caller whether
        /// the result is bytes, one node or a node list. Each is a distinct bit.
        /// </summary>
        public const short tdtBinary = 1;
        public const short tdtNode = 2;
        public const short tdtNodes = (short)4;

        /* XML Signature intersect operation */
        public const short xfIntersect = 1;

        /* XML Signature subtract operation */
        public const short xfSubtract = (short)2;

        /* XML Signature union operation */
        public const short xfUnion = (short)4;

        /// <summary>
        /// tpConcatenate and tpC14NCommutative are items placed into a transform's TElSet of
        /// properties by transform constructors.
        /// </summary>
        public const short tpConcatenate = 1;

        public const short tpC14NCommutative = (short)2;

        /// <summary>
        /// States that applying transform to binary data is impossible.
        /// </summary>
        public const string SFXMLCantApplyTransformToBinary = "Cann't apply {0} transform to binary data. ({1})";
        internal const string SXMLFailedBase64Transform = "Transform from Base64 failed.";
        internal const string SXMLUnsupportedTransform = "Unsupported transform.";
        internal const string SXMLBadTransformAlgorithm = "Bad transform algorithm.";
        internal const string SXMLBadCanonicalizationMethod = "Bad canonicalization method.";
        internal const string SXMLTransformAlreadyRegistered = "Transform already registered.";
        internal const char SXMLPrefixListSeparator = ' ';
        /// <summary>
        /// This matches the single-space element name that NodeToNodeList and ConvertNodesToList
        /// give the synthetic root they create.
        /// </summary>
        internal const char DefaultNodeListRootName = ' ';
        internal static bool DefaultEnvelopedSignatureTransformStrictMode = true;
        /// <summary>
        /// This is the registry of transform objects, searched in insertion order;
        /// G_KnownTransformSynchronizer guards every access to it in this class.
        /// </summary>
        internal static SBLists.ArrayList G_KnownTransform = new SBLists.ArrayList();
        internal static TElSharedResource G_KnownTransformSynchronizer = new TElSharedResource();

        public static void Initialize()
        {
            if (!Initialized)
            {
                // The flag is set before registration starts, so a nested call from
                // RegisterTransform returns at once. Running InternalInitialize twice would throw,
                // because each built-in URI would then be found as already registered.
                Initialized = true;
                InternalInitialize();
            }
        }

        internal static bool Initialized = false;

        public static TElXMLDOMDocument LoadDocumentFromData(byte[] Data)
        {
            MemoryStream Stream;
            object t_obj;
            TElXMLDOMDocument Result = new TElXMLDOMDocument();
            // Null or empty input returns a new, empty document without parsing anything.
            if ((Data != null ? Data.Length : 0) == 0)
                return Result;
            
            try
            {
    
                Stream = new MemoryStream();
                try
                {
                    Stream.Write(Data, 0, Data != null ? Data.Length : 0);
                    // The stream is rewound after writing so that LoadFromStream reads from the
                    // first byte.
                    Stream.Position = 0;
                    Result.LoadFromStream(Stream);
                }
                finally
                {
                    t_obj = Stream;
                    SBUtils.__Global.FreeAndNil(ref t_obj);
                    Stream = (MemoryStream)t_obj;
                }
            }
            catch (Exception)
            {
                // On a parse failure the partly loaded document is freed before the exception is
                // rethrown, so the caller gets either a loaded document or an exception.
                t_obj = Result;
                SBUtils.__Global.FreeAndNil(ref t_obj);
                Result = (TElXMLDOMDocument)t_obj;
                throw;
            }

            return Result;
        }

        public static TElXMLDOMNodeList NodeToNodeList(TElXMLDOMNode Node)
        {
            // The node must have an OwnerDocument. The node itself, not a copy, is appended under
            // a new single-space element, and the returned list is built on that element.
            TElXMLDOMNode t_root = Node.OwnerDocument.CreateElement(" ");
            TElXMLDOMNodeList t_result = new TElXMLDOMNodeList(t_root, true);
            t_root.AppendChild(Node);
            return t_result;
        }

        /// <summary>
        /// Canonicalizes one node and returns it as UTF-8; a null node gives an empty array.
        /// Exclusive methods use the overload taking an inclusive prefix list, given as empty here,
        /// and ReferenceNode is ignored. Other methods pass ReferenceNode only when the node is an
        /// element.
        /// </summary>
        internal static byte[] TransformNodeToData(TElXMLDOMNode Node, TElXMLDOMNode ReferenceNode, short CanonicalizationMethod)
        {
            string t_canonicalized = null;
            byte[] t_result = null;

            if (Node != null)
            {
                try
                {
                    if ((CanonicalizationMethod != SBXMLDefs.__Global.xcmExclCanon)
                     && (CanonicalizationMethod != SBXMLDefs.__Global.xcmExclCanonComment))
                    {
                        if (Node is TElXMLDOMElement)
                        {
                            t_canonicalized = ((TElXMLDOMElement)Node).GetOuterXMLCanonical(CanonicalizationMethod, ReferenceNode);
                        }
                        else
                        {
                            t_canonicalized = Node.GetOuterXMLCanonical(CanonicalizationMethod);
                        }
                    }
                    else
                    {
                        t_canonicalized = Node.GetOuterXMLCanonical(CanonicalizationMethod, "");
                    }

                    t_result = SBStrUtils.__Global.StrToUTF8(t_canonicalized);
                }
                finally { SBUtils.__Global.ReleaseString(ref t_canonicalized); }
            }
            else
                SBUtils.__Global.SetLength(ref t_result, 0);

            return t_result;
        }

        /// <summary>
        /// This wraps the node set so that one struct can be passed by ref through the recursive
        /// cloning.
        /// </summary>
        private struct NodesContext
        {
            public TElXMLNodeSet Nodes;
        }

        /// <summary>
        /// Runs XPath against Node and returns a new node set that the caller must free; the XPath
        /// engine itself is always freed.
        /// </summary>
        internal static TElXMLNodeSet SelectNodes(TElXMLDOMNode Node, string XPath, TElXMLNamespaceMap NSMap, TSBXPathCustomFunctionEvent CustomFunction)
        {
            TElXPath t_xpath = new TElXPath();
            TElXMLNodeSet t_nodes;
            try
            {
                t_nodes = new TElXMLNodeSet(false);
                string t_s;

                // A non-empty default namespace in NSMap is reset to empty in the caller's map
                // itself, before the query runs.
                t_s = NSMap.FindNamespace("");
                if (t_s != null ? t_s.Length > 0 : false)
                {
                    // reset the default namespace
                    NSMap.AddNamespace("", "");
                }

                t_xpath.OnCustomFunction += CustomFunction;

                t_xpath.ProcessQuery(XPath, t_nodes, Node, NSMap, null);
            }
            finally
            {
                object t_obj = t_xpath;
                SBUtils.__Global.FreeAndNil(ref t_obj);
                t_xpath = (TElXPath)t_obj;
            }
            return t_nodes;
        }

        internal static void ConvertNodesToList(TElXMLNodeSet Nodes, TElXMLDOMNode[] ReferenceNodes, ref TElXMLDOMNodeList NodeList, ref TElXMLDOMNode[] ReferenceNodeList)
        {
            NodesContext t_ctx = new NodesContext();
            TElXMLDOMNode t_root, t_node;
            int i, t_index, t_count;
            object t_list;

            t_ctx.Nodes = Nodes;

            /* Add the non-attribute nodes whose parent is not in the node-set
               to the node-list, each with its selected descendants. */
            if ((t_ctx.Nodes != null) && (t_ctx.Nodes.Count > 0))
            {
                t_index = (ReferenceNodeList != null ? ReferenceNodeList.Length : 0);
                if (t_index == 0)
                {
                    // The reference array is grown up front by the full set size, because the
                    // number of top-level nodes is not known yet. For example, 2 existing entries
                    // plus 4 set nodes gives length 6, which is trimmed to 4 after the loop if
                    // only 2 are added.
                    ReferenceNodeList = new TElXMLDOMNode[t_ctx.Nodes.Count];
                }
                else
                {
                    t_list = ReferenceNodeList;
                    SBUtils.__Global.SetLength(ref t_list, (t_index) + (t_ctx.Nodes.Count));
                    ReferenceNodeList = (TElXMLDOMNode[])t_list;
                }

                if (NodeList != null)
                {
                    // An existing list must hold at least one node, because new entries go under
                    // the parent of its first node.
                    t_root = NodeList.GetFirstNode().ParentNode;
                }
                else
                {
                    t_root = t_ctx.Nodes[0].OwnerDocument.CreateElement(" ");
                    NodeList = new TElXMLDOMNodeList(t_root, true);
                }
                t_count = t_ctx.Nodes.Count - 1;
                for (i = 0; i <= t_count; i++)
                {
                    t_node = t_ctx.Nodes[i];

                    if (!(t_node is TElXMLDOMAttr) && (!t_ctx.Nodes.HasNode(t_node.ParentNode)))
                    {
                        if (ReferenceNodes != null)
                        {
                            ReferenceNodeList[t_index] = ReferenceNodes[i];
                        }
                        else
                        {
                            ReferenceNodeList[t_index] = t_node.ParentNode;
                        }
                        t_index++;

                        t_root.AppendChild(CloneNodeAndItsParents(ref t_ctx, t_node));
                    }
                }
                t_list = ReferenceNodeList;
                SBUtils.__Global.SetLength(ref t_list, t_index);
                ReferenceNodeList = (TElXMLDOMNode[])t_list;
            }
        }

        /// <summary>
        /// Shallow-clones Node and then recurses only into children that are in the set. A child
        /// outside the set therefore drops its whole subtree, even if its descendants are selected.
        /// </summary>
        private static TElXMLDOMNode CloneNodeAndItsParents(ref NodesContext a, TElXMLDOMNode Node)
        {
            TElXMLDOMNode t_child, t_tmp;
            TElXMLDOMNode t_result = Node.CloneNode(false);

            for (  t_child = Node.FirstChild;
                    (t_child != null);
                    t_child = t_child.NextSibling)
            {
                if (a.Nodes.HasNode(t_child))
                {
                    t_tmp = CloneNodeAndItsParents(ref a, t_child);
                    t_result.AppendChild(t_tmp, true);
                }
            }
            return t_result;
        }

        /// <summary>
        /// Concatenates the canonical form of each node in the list and returns it as UTF-8.
        /// Position i in the list indexes ReferenceNodes, so that array needs at least as many
        /// entries as the list. A null list yields the encoding of an empty string.
        /// </summary>
        internal static byte[] TransformNodesToData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] ReferenceNodes, short aMethod, string InclNSPrefixList)
        {
            TElXMLDOMNode t_current;
            System.Text.StringBuilder t_result;
            string t_canonicalized = "";

            t_result = new System.Text.StringBuilder();
            try
            {
                if (Nodes != null)
                {
                    int i, t_count;
                    bool t_prependLFAfterPi = false;

                    i = 0;
                    t_count = Nodes.Length;

                    t_current = Nodes.GetFirstNode();
                    while (t_current != null)
                    {
                        if (t_current is TElXMLDOMElement)
                        {
                            if ((aMethod != SBXMLDefs.__Global.xcmExclCanon) && (aMethod != SBXMLDefs.__Global.xcmExclCanonComment))
                            {
                                if (ReferenceNodes != null)
                                {
                                    // When the reference is the document and the list has more
                                    // than one node, a null reference is passed instead.
                                    if ((ReferenceNodes[i] is TElXMLDOMDocument) && t_count > 1)
                                    {
                                        t_canonicalized = ((TElXMLDOMElement)t_current).GetOuterXMLCanonical(aMethod, (TElXMLDOMNode)null);
                                    }
                                    else
                                    {
                                        t_canonicalized = ((TElXMLDOMElement)t_current).GetOuterXMLCanonical(aMethod, ReferenceNodes[i]);
                                    }
                                }
                                else
                                {
                                    t_canonicalized = t_current.GetOuterXMLCanonical(aMethod);
                                }
                            }
                            else
                            {
                                if (ReferenceNodes != null)
                                {
                                    if ((ReferenceNodes[i] is TElXMLDOMDocument) && t_count > 1)
                                    {
                                        t_canonicalized = ((TElXMLDOMElement)t_current).GetOuterXMLCanonical(aMethod, InclNSPrefixList, (TElXMLDOMNode)null);
                                    }
                                    else
                                    {
                                        t_canonicalized = ((TElXMLDOMElement)t_current).GetOuterXMLCanonical(aMethod, InclNSPrefixList, ReferenceNodes[i]);
                                    }
                                }
                                else
                                {
                                    t_canonicalized = t_current.GetOuterXMLCanonical(aMethod, InclNSPrefixList);
                                }
                            }
                            t_result.Append(t_canonicalized);
                            t_prependLFAfterPi = true;                            
                        }
                        else
                        {
                            // With canonicalization on, text nodes whose reference is the document
                            // are dropped. These are text nodes lying outside any element.
                            if ((aMethod != SBXMLDefs.__Global.xcmNone) &&
                                (ReferenceNodes != null) &&
                                (ReferenceNodes[i] is TElXMLDOMDocument) &&
                                (t_current.NodeType == SBXMLDefs.__Global.ntText))
                            {
                                // skip
                            }
                            else
                            {
                                t_canonicalized = t_current.GetOuterXMLCanonical(aMethod);

                                // according to XML canoni 1.0 reference...
                                // the #xA is required only for a node-set that includes
                                // a PI and its root element in one node-set...
                                if ((t_canonicalized != null ? t_canonicalized.Length : 0) > 0 &&
                                    aMethod != SBXMLDefs.__Global.xcmNone &&
                                    ReferenceNodes != null &&
                                    ReferenceNodes[i] is TElXMLDOMDocument &&
                                    (t_current.NodeType == SBXMLDefs.__Global.ntComment ||
                                    t_current.NodeType == SBXMLDefs.__Global.ntProcessingInstruction)
                                    )
                                {
                                    // Once any element has been written, later comments and PIs at
                                    // document level get a #xA before them; before that, they get
                                    // it after. The list [PI, root, comment] gives "PI\n", then
                                    // root, then "\ncomment". The flag is never cleared.
                                    if (t_prependLFAfterPi)
                                    {
                                        t_result.Append((char)10);
                                        t_result.Append(t_canonicalized);
                                    }
                                    else
                                    {
                                        t_result.Append(t_canonicalized); t_result.Append((char)10);
                                    }
                                }
                                else
                                    t_result.Append(t_canonicalized);
                            }
                        }
                        t_current = Nodes.GetNextNode(t_current);
                        i = i + 1;
                    }
                }
                return SBStrUtils.__Global.StrToUTF8(t_result.ToString());
            }
            finally
            {
                t_result = null;
                SBUtils.__Global.ReleaseString(ref t_canonicalized);
            }
        }

        internal static void InternalInitialize()
        {
           RegisterTransform(new TElXMLNullTransform());           
           RegisterTransform(new TElXMLBase64Transform());
           RegisterTransform(new TElXMLC14NTransform());           
           RegisterTransform(new TElXMLEnvelopedSignatureTransform());
           RegisterTransform(new TElXMLXPathTransform());           
           RegisterTransform(new TElXMLXPathFilter2Transform());
           RegisterTransform(new TElXMLDecryptionTransform());
           RegisterTransform(new TElXMLBinaryDecryptionTransform());
        }


        internal static void InternalFinalize()
        {
        }

        /// <summary>
        /// Adds a transform to the registry. It throws error 725509 if a registered transform
        /// already accepts this one's default URI; the check uses IsTransformAlgorithmSupported,
        /// not only equal default URIs.
        /// </summary>
        public static void RegisterTransform(TElXMLTransform TransformObj)
        {
            if ((G_KnownTransform == null) || (G_KnownTransformSynchronizer == null))
            {
                Initialize();
            }
            if (FindTransform(TransformObj.GetDefaultTransformAlgorithmURI()) != null)
            {
                throw new EElXMLTransformError(725509, SXMLTransformAlreadyRegistered);
            }

            G_KnownTransformSynchronizer.WaitToWrite();
            try
            {
               G_KnownTransform.Add(TransformObj);
            }
            finally { G_KnownTransformSynchronizer.Done(); }
        }

        /// <summary>
        /// Removes the first registered transform whose default URI equals the given one's, which
        /// need not be the same object. If nothing matches, it does nothing.
        /// </summary>
        public static void UnregisterTransform(TElXMLTransform TransformObj)
        {
            if (G_KnownTransform == null || G_KnownTransformSynchronizer == null)
            {
                return;
            }

            G_KnownTransformSynchronizer.WaitToWrite();
            string t_alg = null;
            try
            {
                t_alg = TransformObj.GetDefaultTransformAlgorithmURI();

                int i, t_count;
                t_count = G_KnownTransform.Count - 1;
                for (i = 0; i <= t_count; i++)
                {
                    if (((TElXMLTransform)(G_KnownTransform[i])).GetDefaultTransformAlgorithmURI() == t_alg)
                    {
                        G_KnownTransform.RemoveAt(i);
                        break;
                    }
                }
            }
            finally
            {
                G_KnownTransformSynchronizer.Done();
                SBUtils.__Global.ReleaseString(ref t_alg);
            }
        }

        /// <summary>
        /// Returns the first registered transform that accepts Algorithm, or null. Because the
        /// search stops at the first match, a transform that accepts every URI would hide all
        /// transforms registered after it.
        /// </summary>
        public static TElXMLTransform FindTransform(string Algorithm)
        {
            int i;
             TElXMLTransform t_result = null;

            G_KnownTransformSynchronizer.WaitToRead();
            try
            {
                int t_count = G_KnownTransform.Count - 1;
                for (i = 0; i <= t_count; i++)
                {
                    if (((TElXMLTransform)(G_KnownTransform[i])).IsTransformAlgorithmSupported(Algorithm))
                    {
                        t_result = (TElXMLTransform)(G_KnownTransform[i]);
                        break;
                    }
                }
            }
            finally { G_KnownTransformSynchronizer.Done(); }
            return t_result;
        }
    }

    /// <summary>
    /// Each of these classes holds one public static Value field and has no methods.
    /// </summary>
    internal static class TSBTransformProperties
    {
        public static SBBaseClasses.TElSet Value;
    }
    internal static class TSBTransformedDataType
    {
        public static short Value;
    }
    internal static class TElXMLNodeArray
    {
        public static TElXMLDOMNode[] Value;
    }
    internal static class TSBXPathFilterOperation
    {
        public static short Value;
    }
}
