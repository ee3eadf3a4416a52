/*
 * Base of the XPath expression tree: it holds one node's kind, its child nodes and the helper
 * objects it owns, along with the lexical helpers, axis walkers and core function library that the
 * node kinds share. The parsing helpers take a query string and return the token they recognized,
 * handing back the rest of the query through a ref tail. Evaluation goes through GetResult and the
 * typed getters GetResultList, GetResultNumber, GetResultBoolean and GetResultString. Each of
 * these switches on m_iNodeType and casts this to the matching node class for the kinds it
 * computes itself; for any other kind it evaluates through GetResult and converts the value with
 * number_func, boolean_func or string_func. Axis methods append DOM nodes to a list the caller
 * supplies, and compound text nodes built while filtering stay in FOwnedObjects until Destroy
 * frees them.
 */
using System;
using System.Text;

namespace SBXMLPath
{
using SBXMLCore;

public class TElXPathNode : SBBaseClasses.TSBDisposableBase 
{
  /// <summary>
  /// DOM node type numbers as reported by TElXMLDOMNode.NodeType, following the standard DOM codes
  /// for attribute, text, CDATA section and entity reference nodes.
  /// </summary>
  private const int ATTRIBUTE_NODE = 2;
  private const int TEXT_NODE = 3;
  private const int CDATA_SECTION_NODE = 4;
  private const int ENTITY_REFERENCE_NODE = 5;
  /// <summary>
  /// Type value compared against to recognize merged text nodes that ProcessTextType has already
  /// built, so a later pass leaves them where they are.
  /// </summary>
  private const int COMPOUND_TEXT_NODE = 65539;

  /// <summary>
  /// Result kind codes written to iType by GetResult and read by the typed getters to choose a
  /// conversion; XPATH_UNDEFINED remains when no branch sets a kind.
  /// </summary>
  private const int XPATH_UNDEFINED = -1;
  private const int XPATH_NODESET = 0;
  private const int XPATH_BOOLEAN = 1;
  private const int XPATH_NUMBER = 2;
  private const int XPATH_STRING = 3;

  /// <summary>
  /// Expression node kinds held in m_iNodeType; the evaluation methods switch on them and cast this
  /// to the matching node class, so a kind value and its class must agree. tnBase, set by the
  /// constructor, matches no evaluation case.
  /// </summary>
  private const short tnBase = 1;
  private const short tnUnionExpr = 2;
  private const short tnPathExpr = 3;
  private const short tnFilterExpr = 4;
  private const short tnAbsoluteLocationPath = 5;
  private const short tnRelativeLocationPath = 6;
  private const short tnPredicate = 8;
  private const short tnOrExpr = 9;
  private const short tnAndExpr = 10;
  private const short tnEqualityExpr = 11;
  private const short tnRelationalExpr = 12;
  private const short tnAdditiveExpr = 13;
  private const short tnMultiplicativeExpr = 14;
  private const short tnUnaryExpr = 15;
  private const short tnVariableReference = 17;
  private const short tnLiteral = 18;
  private const short tnNumber = 19;
  private const short tnFunctionCall = 20;
  // the same kinds under the names the expression nodes use
  protected internal const short xntOrExpr = tnOrExpr;
  protected internal const short xntAndExpr = tnAndExpr;
  protected internal const short xntMultiplicativeExpr = tnMultiplicativeExpr;
  protected internal const short xntUnaryExpr = tnUnaryExpr;
  protected internal const short xntVariableReference = tnVariableReference;
  protected internal const short xntLiteral = tnLiteral;
  protected internal const short xntFunctionCall = tnFunctionCall;
  // the quote characters that open and close XPath string literals
  protected internal const char SQUOTE = '\'';
  protected internal const char DQUOTE = '"';

  /// <summary>
  /// Owning evaluator; stored by the constructor and cleared in Destroy, and not read by the
  /// methods here.
  /// </summary>
  protected internal TElXPath m_XPath;
  /// <summary>
  /// Kind of this expression node; every dispatch switch below reads it.
  /// </summary>
  protected internal short m_iNodeType;
  /// <summary>
  /// Child expression nodes; Destroy frees each entry through DestroyNode, so every element must be
  /// a TElXPathNode owned by this node.
  /// </summary>
  protected internal SBLists.ArrayList m_listChilds;
  /// <summary>
  /// Helper objects created during evaluation, here the compound text nodes from ProcessTextType;
  /// Destroy frees each as a TElXMLDOMNode, so anything added must be one.
  /// </summary>
  protected internal SBLists.ArrayList FOwnedObjects;
  /// <summary>
  /// Reads an XML NCName from the start of sQuery, without skipping whitespace first. The first
  /// character must be a letter or '_'; later ones may also be digits, '.', '-', combining or
  /// extender characters. For "foo:bar" the loop stops at ':' and returns "foo" with sQueryTail
  /// ":bar". An empty query returns "" and leaves sQueryTail unchanged; an invalid first character
  /// returns "" with sQueryTail set to the whole query.
  /// </summary>
  protected internal static string GetNCName(string sQuery, ref string sQueryTail)
  {
    int i;
    string res = "";
    
    if (__Global.ElLength(sQuery) == 0)
    {
        return res;
    }
    
    if (IsLetter(sQuery[0]) || sQuery[0] == '_')
    {
        res += new string(sQuery[0], 1);
    }
    else
    {
        sQueryTail = sQuery;
        return res;
    }
    
    i = 1;
    while (i != __Global.ElLength(sQuery))
    {
        if (IsLetter(sQuery[i]) || IsDigit(sQuery[i]) || sQuery[i] == '.' || sQuery[i] == '-' || sQuery[i] == '_' || IsCombiningChar(sQuery[i]) || IsExtender(sQuery[i]))
        {
            res += new string(sQuery[i], 1);
        }
        else
        {
            break;
        }
        i++;
    }
    
    // res holds exactly the first Length(res) characters of sQuery, so copying from that index
    // onward yields the rest of the query.
    sQueryTail = __Global.XElCopy(sQuery, (__Global.ElLength(res) + 0), (__Global.ElLength(sQuery) - __Global.ElLength(res)));
    return res;
  }
  
  /// <summary>
  /// Reads a quoted string literal after any leading whitespace. The opening quote decides which
  /// quote closes it, so the other kind may appear inside: "\"it's\"" yields it's. Returns false,
  /// with sLiteral empty and sQueryTail untouched, when fewer than two characters remain, when the
  /// first is no quote, or when no closing quote follows.
  /// </summary>
  protected internal static bool GetLiteral(string sQuery, ref string sQueryTail, ref string sLiteral)
  {
    int i;
    char ch;
    bool res = false;
    
    sQuery = CutSpaceHead(sQuery);
    sLiteral = "";
    
    // Two characters is the shortest possible literal, an empty pair of quotes.
    if (__Global.ElLength(sQuery) < 2)
    {
        return res;
    }
    
    /// singlequoted
    if (sQuery[0] == '\'')
    {
        ch = '\'';
    }
    else
    if (sQuery[0] == '"')
    {
        ch = '"';
    }
    else
        ch = '\x00';
    
    // '\x00' marks that no opening quote was seen, which skips the scan and leaves the result
    // false.
    if (ch != (char)0)
    {
        i = 1;
        while (i != __Global.ElLength(sQuery))
        {
            if (sQuery[i] == ch)
            {
                // The literal excludes both quotes: for "'ab' = 1" the closing quote sits at index
                // 3, so two characters from index 1 give "ab".
                sLiteral = __Global.XElCopy(sQuery, 1, (i - 1 - 0));
                // The tail starts right after the closing quote, at Length(literal) + 2, and loses
                // its leading whitespace, so the example leaves "= 1".
                sQueryTail = CutSpaceHead(__Global.XElCopy(sQuery, (__Global.ElLength(sLiteral) + 2 + 0), (__Global.ElLength(sQuery) - __Global.ElLength(sLiteral) + 2)));
                res = true;
                break;
            }
            i++;
        }
    }
    
    return res;
  }
  
  /// <summary>
  /// Drops leading XML whitespace by copying from the first non-blank character to the end; an
  /// empty or all-blank string gives "".
  /// </summary>
  protected internal static string CutSpaceHead(string sQuery)
  {
    int i;
    string res;
    
    if (__Global.ElLength(sQuery) == 0)
    {
        res = "";
        return res;
    }
    
    i = 0;
    while (i != __Global.ElLength(sQuery))
    {
        if (!IsWhitespaceChar(sQuery[i]))
        {
            res = __Global.XElCopy(sQuery, i, (__Global.ElLength(sQuery) - (i - 0)));
            return res;
        }
        i++;
    }
    
    res = "";
    return res;
  }
  
  /// <summary>
  /// Mirror of CutSpaceHead: scans back from the last character and keeps everything up to the last
  /// non-blank one, giving "" when all characters are blank.
  /// </summary>
  protected internal static string CutSpaceTail(string sQuery)
  {
    int i;
    string res;
    
    if (__Global.ElLength(sQuery) == 0)
    {
        res = "";
        return res;
    }
    
    i = __Global.ElLength(sQuery) - 1;
    while (i != -1)
    {
        if (!IsWhitespaceChar(sQuery[i]))
        {
            res = __Global.XElCopy(sQuery, 0, (i + 1));
            return res;
        }
        i--;
    }
    
    res = "";
    return res;
  }
  
  /// <summary>
  /// True when every character is a plain space; tabs and line breaks count as non-space here, and
  /// an empty string returns true.
  /// </summary>
  protected internal static bool IsSpace(string sQuery)
  {
    int i;
    bool res = true;
    
    i = 0;
    while (i != __Global.ElLength(sQuery))
    {
        if (sQuery[i] != ' ')
        {
            res = false;
            return res;
        }
        i++;
    }
    
    return res;
  }
  
  /// <summary>
  /// This check and the character class checks below defer to the SBXMLCore predicates for the XML
  /// character classes.
  /// </summary>
  protected internal static bool IsWhitespaceChar(char ch)
  {
    bool res = SBXMLCore.__Global.isXMLblank(ch);
    return res;
  }
  
  /// <summary>
  /// A letter in the XML name sense is either a base character or an ideographic one.
  /// </summary>
  protected internal static bool IsLetter(char ch)
  {
    bool res = IsBaseChar(ch) || IsIdeographic(ch);
    return res;
  }
  
  protected internal static bool IsBaseChar(char ch)
  {
    bool res = SBXMLCore.__Global.isXMLBaseChar(ch);
    return res;
  }
  
  protected internal static bool IsIdeographic(char ch)
  {
    bool res = SBXMLCore.__Global.isXMLIdeographic(ch);
    return res;
  }
  
  protected internal static bool IsDigit(char ch)
  {
    bool res = SBXMLCore.__Global.isXMLDigit(ch);
    return res;
  }
  
  protected internal static bool IsCombiningChar(char ch)
  {
    bool res = SBXMLCore.__Global.isXMLCombining(ch);
    return res;
  }
  
  protected internal static bool IsExtender(char ch)
  {
    bool res = SBXMLCore.__Global.isXMLExtender(ch);
    return res;
  }
  
  protected internal static void Log(string sQuery, bool Res)
  {
  }
  
  /// <summary>
  /// Collects the elements in scope of namespace declaration NSNode, starting at Node and walking
  /// depth first in document order. A subtree is cut off at an element carrying an attribute with
  /// the same prefix and local name that is not NSNode's own owner, because that redeclaration
  /// hides NSNode below it. NSNode must be a TElXMLDOMAttr, since the owner check casts it.
  /// </summary>
  protected internal void SelectNSParentsStartFrom(SBXMLCore.TElXMLDOMNode NSNode, SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    int i;
    SBXMLCore.TElXMLDOMNode chNode;
    
    if (Node.Attributes != null)
    {
        for (i = 0; i < Node.Attributes.Length; i++)
        {
            if (Node.Attributes[i].Prefix == NSNode.Prefix && Node.Attributes[i].LocalName == NSNode.LocalName && (object)((object)(NSNode) as SBXMLCore.TElXMLDOMAttr).OwnerElement != (object)(Node))
            {
                return;
            }
        }
    }
    
    // Node is added before its children, which keeps the list in document order.
    List.Add(Node);
    
    chNode = Node.FirstChild;
    while (chNode != null)
    {
        this.SelectNSParentsStartFrom(NSNode, chNode, List);
        chNode = chNode.NextSibling;
    }
  }
  
  /// <summary>
  /// Ancestors exclude the node itself: an element starts from its parent, while an attribute
  /// starts from its owner element, which counts as an ancestor.
  /// </summary>
  protected internal void axis_ancestor(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    if (Node == null)
    {
        return;
    }
    
    if (Node.NodeType != ATTRIBUTE_NODE)
    {
        // Here a node that is its own parent marks the top of the tree, so the check ends the walk
        // instead of recursing forever.
        if (Node.ParentNode != Node)
        {
            this.axis_ancestor_or_self(Node.ParentNode, List);
        }
    }
    else
    {
        this.axis_ancestor_or_self(((object)(Node) as SBXMLCore.TElXMLDOMAttr).OwnerElement, List);
    }
  }
  
  /// <summary>
  /// Adds Node, then climbs one level per call, so the list runs from the node outward to the root
  /// in reverse document order. An attribute climbs to its owner element; other nodes stop at a
  /// null parent or at a parent that points back to itself.
  /// </summary>
  protected internal void axis_ancestor_or_self(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    if (Node == null)
    {
        return;
    }
    
    List.Add(Node);
    
    if (Node.NodeType == ATTRIBUTE_NODE)
    {
        this.axis_ancestor_or_self(((object)(Node) as SBXMLCore.TElXMLDOMAttr).OwnerElement, List);
    }
    else
    if (Node.ParentNode != Node && Node.ParentNode != null)
    {
        this.axis_ancestor_or_self(Node.ParentNode, List);
    }
  }
  
  /// <summary>
  /// Adds the attributes of Node except those whose prefix is xmlns, which axis_namespace reports
  /// instead; a null Node or a missing attribute map adds nothing.
  /// </summary>
  protected internal void axis_attribute(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    int i;
    
    {
        if (Node != null && Node.Attributes != null)
        {
            for (i = 0; i < Node.Attributes.Length; i++)
            {
                if (Node.Attributes[i].Prefix != "xmlns")
                {
                    List.Add(Node.Attributes[i]);
                }
            }
        }
    }
  }
  
  /// <summary>
  /// Adds the direct children in sibling order; attributes are not children here.
  /// </summary>
  protected internal void axis_child(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    SBXMLCore.TElXMLDOMNode child;
    
    if (Node == null)
    {
        return;
    }
    
    child = Node.FirstChild;
    while (child != null)
    {
        List.Add(child);
        child = child.NextSibling;
    }
  }
  
  /// <summary>
  /// Adds all nodes below Node in document order, Node itself excluded, by running
  /// descendant_or_self on each child.
  /// </summary>
  protected internal void axis_descendant(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    SBXMLCore.TElXMLDOMNode child;
    
    if (Node == null)
    {
        return;
    }
    
    child = Node.FirstChild;
    while (child != null)
    {
        this.axis_descendant_or_self(child, List);
        child = child.NextSibling;
    }
  }
  
  /// <summary>
  /// Preorder walk: each node is added before its subtree, so the list is in document order.
  /// Recursion depth equals the depth of the tree.
  /// </summary>
  protected internal void axis_descendant_or_self(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    {
        SBXMLCore.TElXMLDOMNode child;
        
        if (Node == null)
        {
            return;
        }
        
        List.Add(Node);
        
        child = Node.FirstChild;
        while (child != null)
        {
            this.axis_descendant_or_self(child, List);
            child = child.NextSibling;
        }
    }
  }
  
  /// <summary>
  /// Following nodes in document order: for each level from Node up to the root, the later siblings
  /// of that level's node are added with their whole subtrees. Ancestors and Node's own descendants
  /// are never added. Node must not be null, because its parent is read first.
  /// </summary>
  protected internal void axis_following(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    int j;
    SBLists.ArrayList AncestorList = new SBLists.ArrayList();
    {
        SBXMLCore.TElXMLDOMNode ParentNode;
        
        ParentNode = Node.ParentNode;
        // AncestorList is built root first by inserting at index 0, and ends with Node itself at
        // the last index.
        AncestorList.Insert(0, Node);
        while (ParentNode != null)
        {
            AncestorList.Insert(0, ParentNode);
            if (ParentNode == ParentNode.ParentNode)
            {
                ParentNode = null;
            }
            else
            {
                ParentNode = ParentNode.ParentNode;
            }
        }
        
        SBXMLCore.TElXMLDOMNode child;
        
        // For root R > A > B the list is [R, A, B]. j = 1 takes the siblings after B, then j = 0
        // the siblings after A, so nearer siblings come first, which is document order.
        j = AncestorList.Count - 2;
        while (j != -1)
        {
            child = (AncestorList[j + 1] as SBXMLCore.TElXMLDOMNode).NextSibling;
            while (child != null)
            {
                this.axis_descendant_or_self(child, List);
                child = child.NextSibling;
            }
            j--;
        }
    }
    // AncestorList is only a local helper and is freed before returning; the result lives in List.
    object temp = AncestorList;
    SBUtils.__Global.FreeAndNil(ref temp);
    AncestorList = (SBLists.ArrayList)(temp);
  }
  
  /// <summary>
  /// Siblings after Node, nearest first. Node must not be null.
  /// </summary>
  protected internal void axis_following_sibling(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    SBXMLCore.TElXMLDOMNode TmpNode;
    
    TmpNode = Node;
    while (TmpNode.NextSibling != null)
    {
        TmpNode = TmpNode.NextSibling;
        List.Add(TmpNode);
    }
  }
  
  /// <summary>
  /// Namespace declarations in scope for Node: climbs from Node to the root and, at each element,
  /// looks at every xmlns-prefixed attribute and any bare xmlns attribute. A declaration whose
  /// prefix and local name match an entry already in List is skipped, so the declaration nearest
  /// Node hides outer ones with the same name. Entries that were in List before the call also
  /// suppress matching declarations.
  /// </summary>
  protected internal void axis_namespace(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    int i;
    int j;
    bool CanAdd;
    SBXMLCore.TElXMLDOMNode ctlNode;
    
    ctlNode = Node;
    while (ctlNode != null)
    {
        /// Iterate over ctlNode attributes and check for namespace attributes
        if (ctlNode.Attributes == null)
        {
            // An element without an attribute map still climbs, and the self-parent check ends the
            // walk at the top.
            if (ctlNode == ctlNode.ParentNode)
            {
                ctlNode = null;
            }
            else
            {
                ctlNode = ctlNode.ParentNode;
            }
        }
        else
        {
            for (i = 0; i < ctlNode.Attributes.Length; i++)
            {
                if (ctlNode.Attributes[i].Prefix == "xmlns" || string.IsNullOrEmpty(ctlNode.Attributes[i].Prefix) && ctlNode.Attributes[i].LocalName == "xmlns")
                {
                    // CanAdd ends up true when a matching entry is found, and a true value means
                    // the attribute is not added.
                    CanAdd = false;
                    for (j = 0; j < List.Count; j++)
                    {
                        if (ctlNode.Attributes[i].Prefix == (List[j] as SBXMLCore.TElXMLDOMNode).Prefix && ctlNode.Attributes[i].LocalName == (List[j] as SBXMLCore.TElXMLDOMNode).LocalName)
                        {
                            CanAdd = true;
                            break;
                        }
                    }
                    
                    if (!CanAdd)
                    {
                        List.Add(ctlNode.Attributes[i]);
                    }
                }
            }
            
            if (ctlNode == ctlNode.ParentNode)
            {
                ctlNode = null;
            }
            else
            {
                ctlNode = ctlNode.ParentNode;
            }
        }
    }
    
    // The document's XmlNS node is appended last, after the declarations found on the way up; Node
    // must belong to a document.
    List.Add(Node.OwnerDocument.XmlNS);
  }
  
  /// <summary>
  /// Parent of Node. For a namespace declaration attribute the result is instead every element in
  /// its scope, starting from its owner element, or from the document when it has no owner. Other
  /// attributes add nothing, and so does a node with no parent.
  /// </summary>
  protected internal void axis_parent(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    {
        if (Node.NodeType == ATTRIBUTE_NODE)
        {
            if (Node.Prefix == "xmlns" || string.IsNullOrEmpty(Node.Prefix) && Node.LocalName == "xmlns")
            {
                if (((object)(Node) as SBXMLCore.TElXMLDOMAttr).OwnerElement != null)
                {
                    this.SelectNSParentsStartFrom(Node, ((object)(Node) as SBXMLCore.TElXMLDOMAttr).OwnerElement, List);
                }
                else
                {
                    this.SelectNSParentsStartFrom(Node, Node.OwnerDocument, List);
                }
            }
        }
        else
        {
            if (Node.ParentNode != null)
            {
                List.Add(Node.ParentNode);
            }
        }
    }
  }
  
  /// <summary>
  /// Preceding nodes in document order: at each level from the root down, the children of that
  /// ancestor that come before the next node on the path are added with their subtrees. The
  /// ancestors themselves are left out, since the inner loop stops at the path node. Node must not
  /// be null.
  /// </summary>
  protected internal void axis_preceding(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    SBLists.ArrayList AncestorList = new SBLists.ArrayList();
    {
        SBXMLCore.TElXMLDOMNode ChildNode;
        SBXMLCore.TElXMLDOMNode ParentNode;
        int i;
        
        ParentNode = Node.ParentNode;
        AncestorList.Insert(0, Node);
        while (ParentNode != null)
        {
            AncestorList.Insert(0, ParentNode);
            if (ParentNode == ParentNode.ParentNode)
            {
                ParentNode = null;
            }
            else
            {
                ParentNode = ParentNode.ParentNode;
            }
        }
        
        // For R > A > B with chain [R, A, B], i = 0 adds the earlier children of R and their
        // subtrees, then i = 1 the earlier children of A, so the output runs from the root side
        // first.
        for (i = 0; i < AncestorList.Count - 1; i++)
        {
            ChildNode = (AncestorList[i] as SBXMLCore.TElXMLDOMNode).FirstChild;
            // Comparing against the next chain entry stops before that ancestor, so neither it nor
            // its later siblings are visited; the null check ends the level if the path node is
            // never reached.
            while (ChildNode != null && ChildNode != AncestorList[i + 1])
            {
                this.axis_descendant_or_self(ChildNode, List);
                ChildNode = ChildNode.NextSibling;
            }
        }
    }
    object temp = AncestorList;
    SBUtils.__Global.FreeAndNil(ref temp);
    AncestorList = (SBLists.ArrayList)(temp);
  }
  
  /// <summary>
  /// Siblings before Node, nearest first, which is reverse document order. Node must not be null.
  /// </summary>
  protected internal void axis_preceding_sibling(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    SBXMLCore.TElXMLDOMNode TmpNode;
    
    TmpNode = Node;
    while (TmpNode.PreviousSibling != null)
    {
        TmpNode = TmpNode.PreviousSibling;
        List.Add(TmpNode);
    }
  }
  
  /// <summary>
  /// A null Node adds nothing.
  /// </summary>
  protected internal void axis_self(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    if (Node != null)
    {
        List.Add(Node);
    }
  }
  
  /// <summary>
  /// Filters List in place down to nodes of the given DOM type. The index only advances when an
  /// item is kept, because RemoveAt shifts the next item into position i. Every item must be a
  /// TElXMLDOMNode.
  /// </summary>
  protected internal void ProcessType(int NodeType, SBLists.ArrayList List)
  {
    {
        int i = 0;
        while (i < List.Count)
        {
            if ((List[i] as SBXMLCore.TElXMLDOMNode).NodeType != NodeType)
            {
                List.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }
  }
  
  /// <summary>
  /// Replaces List with compound text nodes: each run of adjacent text, CDATA and entity reference
  /// nodes becomes one TElXPathCompoundTextNode, and every other node is dropped after it closes
  /// the current run. For [E1, T1, T2, E2, T3] the result is [C(T1,T2), C(T3)]. Compound nodes
  /// already present stay where they are. Each new compound is recorded in FOwnedObjects, so it
  /// lives until Destroy.
  /// </summary>
  protected internal void ProcessTextType(SBLists.ArrayList List)
  {
    SBXMLCore.TElXMLDOMNode node;
    TElXPathCompoundTextNode ctext;
    int i;
    
    i = 0;
    ctext = null;
    while (i < List.Count)
    {
        node = List[i] as SBXMLCore.TElXMLDOMNode;
        // Compound nodes already built by an earlier pass are kept as they are. The loop moves
        // past them and skips the shared RemoveAt below.
        if (node.NodeType == COMPOUND_TEXT_NODE)
        {
            i++;
            continue;
        }
        else
        if (node.NodeType != TEXT_NODE && node.NodeType != CDATA_SECTION_NODE && node.NodeType != ENTITY_REFERENCE_NODE)
        {
            // A non-text node ends the current run: the finished compound is inserted at i and i
            // moves past it, so the RemoveAt below drops the non-text node.
            if (ctext != null)
            {
                List.Insert(i, ctext);
                ctext = null;
                i++;
            }
        }
        else
        {
            if (ctext == null)
            {
                ctext = new TElXPathCompoundTextNode();
                this.FOwnedObjects.Add(ctext);
            }
            
            // When the run cannot take this node, the compound built so far is inserted and a
            // fresh one is started, so one run can yield several compounds.
            if (!ctext.CanAdd(node))
            {
                List.Insert(i, ctext);
                i++;
                ctext = new TElXPathCompoundTextNode();
                this.FOwnedObjects.Add(ctext);
            }
            ctext.Add(node);
        }
        // Reached for text and non-text nodes alike: a text node's content now lives in a
        // compound, and any other node is simply dropped.
        List.RemoveAt(i);
    }
    
    // A run that reaches the end of the list is only closed here.
    if (ctext != null)
    {
        List.Add(ctext);
    }
  }
  
  /// <summary>
  /// last(): the size of the context list; a null list gives NaN.
  /// </summary>
  protected internal TElNumber last_func(SBLists.ArrayList List)
  {
    TElNumber res = new TElNumber();
    
    if (List != null)
    {
        res.m_bIsNaN = false;
        res.SetReal(List.Count);
    }
    else
    {
        res.m_bIsNaN = true;
    }
    
    return res;
  }
  
  /// <summary>
  /// position(): the 1-based index of Node in List, matched by reference, so the third entry gives
  /// SetReal(3). A null list, or a node that is not in it, gives NaN.
  /// </summary>
  protected internal TElNumber position_func(SBXMLCore.TElXMLDOMNode Node, SBLists.ArrayList List)
  {
    int i;
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = true;
    if (List == null)
    {
        return res;
    }
    
    for (i = 0; i < List.Count; i++)
    {
        if (List[i] == Node)
        {
            res.SetReal(i + 1);
            res.m_bIsNaN = false;
            break;
        }
    }
    
    return res;
  }
  
  /// <summary>
  /// count(): the size of the node list, or NaN when the list is null.
  /// </summary>
  protected internal TElNumber count_func(SBLists.ArrayList List)
  {
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = true;
    if (List == null)
    {
        return res;
    }
    
    if (List != null)
    {
        res.m_bIsNaN = false;
        res.SetReal(List.Count);
    }
    else
    {
        res.m_bIsNaN = true;
    }
    
    return res;
  }
  
  /// <summary>
  /// id() with a number argument: the number's string form is looked up through the TElString
  /// overload, and the temporary string is freed afterward.
  /// </summary>
  protected internal SBLists.ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, TElNumber Value)
  {
    TElString tmpString;
    SBLists.ArrayList res = null;
    
    tmpString = this.string_func(Value);
    if (tmpString != null)
    {
        res = this.id_func(Context, tmpString);
        object temp = tmpString;
        SBUtils.__Global.FreeAndNil(ref temp);
        tmpString = (TElString)(temp);
    }
    
    return res;
  }
  
  /// <summary>
  /// id() with a boolean argument: converted to its string form and looked up through the TElString
  /// overload.
  /// </summary>
  protected internal SBLists.ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, TElBoolean Value)
  {
    TElString tmpString;
    SBLists.ArrayList res = null;
    
    tmpString = this.string_func(Value);
    if (tmpString != null)
    {
        res = this.id_func(Context, tmpString);
        object temp = tmpString;
        SBUtils.__Global.FreeAndNil(ref temp);
        tmpString = (TElString)(temp);
    }
    
    return res;
  }
  
  /// <summary>
  /// Scans every node of Context's document in document order and keeps each one that has an
  /// attribute named id, Id or ID whose value equals the whole search string exactly. A node joins
  /// the list at most once, because the loop stops at its first matching attribute. The caller owns
  /// the returned list.
  /// </summary>
  protected internal SBLists.ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, TElString Value)
  {
    int i;
    int j;
    SBLists.ArrayList DescendantOrSelf;
    SBLists.ArrayList res = new SBLists.ArrayList();
    
    DescendantOrSelf = new SBLists.ArrayList();
    this.axis_descendant_or_self(Context.OwnerDocument, DescendantOrSelf);
    for (i = 0; i < DescendantOrSelf.Count; i++)
    {
        if ((DescendantOrSelf[i] as SBXMLCore.TElXMLDOMNode).Attributes != null)
        {
            for (j = 0; j < (DescendantOrSelf[i] as SBXMLCore.TElXMLDOMNode).Attributes.Length; j++)
            {
                SBXMLCore.TElXMLDOMNode attr = (DescendantOrSelf[i] as SBXMLCore.TElXMLDOMNode).Attributes[j];
                if ((attr.NodeName == "id" || attr.NodeName == "Id" || attr.NodeName == "ID") && attr.NodeValue == Value.GetValue())
                {
                    res.Add(DescendantOrSelf[i]);
                    break;
                }
            }
        }
    }
    
    object temp = DescendantOrSelf;
    SBUtils.__Global.FreeAndNil(ref temp);
    DescendantOrSelf = (SBLists.ArrayList)(temp);
    return res;
  }
  
  /// <summary>
  /// id() over a node set: looks up the string value of each node and joins the results, then sorts
  /// them with TNodesSortFunc. If any lookup returns null, the gathered list is released through
  /// FreeAndNil and the call ends there.
  /// </summary>
  protected internal SBLists.ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList Value)
  {
    int i;
    int j;
    SBLists.ArrayList tmpList;
    TNodesSortFunc tmpFunc;
    SBLists.ArrayList res = new SBLists.ArrayList();
    
    for (i = 0; i < Value.Count; i++)
    {
        tmpList = this.id_func(Context, Value[i] as SBXMLCore.TElXMLDOMNode);
        if (tmpList == null)
        {
            object temp = res;
            SBUtils.__Global.FreeAndNil(ref temp);
            res = (SBLists.ArrayList)(temp);
            return res;
        }
        else
        {
            for (j = 0; j < tmpList.Count; j++)
            {
                res.Add(tmpList[j]);
            }
            object temp = tmpList;
            SBUtils.__Global.FreeAndNil(ref temp);
            tmpList = (SBLists.ArrayList)(temp);
        }
    }
    
    tmpFunc = new TNodesSortFunc();
    // Sorting with TNodesSortFunc puts the joined per-node results into a single order.
    res.Sort(tmpFunc);
    return res;
  }
  
  /// <summary>
  /// id() with a node argument: the node's string value is looked up through the TElString
  /// overload.
  /// </summary>
  protected internal SBLists.ArrayList id_func(SBXMLCore.TElXMLDOMNode Context, SBXMLCore.TElXMLDOMNode Value)
  {
    TElString tmpString;
    SBLists.ArrayList res = null;
    
    tmpString = this.string_func(Value);
    if (tmpString != null)
    {
        res = this.id_func(Context, tmpString);
        object temp = tmpString;
        SBUtils.__Global.FreeAndNil(ref temp);
        tmpString = (TElString)(temp);
    }
    
    return res;
  }
  
  /// <summary>
  /// local-name(): taken from the first node of List, or from Context when List is empty; List must
  /// not be null.
  /// </summary>
  protected internal TElString local_name_func(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List)
  {
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    
    if (List.Count > 0)
    {
        res.m_sValue = (List[0] as SBXMLCore.TElXMLDOMNode).LocalName;
    }
    else
    {
        res.m_sValue = Context.LocalName;
    }
    
    return res;
  }
  
  /// <summary>
  /// namespace-uri(): same selection as local-name, first list node or else Context.
  /// </summary>
  protected internal TElString namespace_uri_func(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List)
  {
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    
    if (List.Count > 0)
    {
        res.m_sValue = (List[0] as SBXMLCore.TElXMLDOMNode).NamespaceURI;
    }
    else
    {
        res.m_sValue = Context.NamespaceURI;
    }
    
    return res;
  }
  
  /// <summary>
  /// name(): the qualified NodeName of the first list node, or of Context when List is empty.
  /// </summary>
  protected internal TElString name_func(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List)
  {
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    
    if (List.Count > 0)
    {
        res.m_sValue = (List[0] as SBXMLCore.TElXMLDOMNode).NodeName;
    }
    else
    {
        res.m_sValue = Context.NodeName;
    }
    
    return res;
  }
  
  /// <summary>
  /// Builds the number's text from its stored digit parts rather than from a double: sign, then
  /// integer digits, then '.' and the fraction digits when there are any. A negative number with
  /// empty integer digits and fraction "5" gives "-0.5". A value of zero gives "0" whatever the
  /// sign flag, and NaN returns early with m_bIsNaN set.
  /// </summary>
  protected internal TElString string_func(TElNumber Value)
  {
    TElString res = new TElString();
    
    res.m_bIsNaN = Value.IsNaN();
    if (res.m_bIsNaN)
    {
        return res;
    }
    if (Value.GetReal() == 0)
    {
        res.m_sValue = "0";
    }
    else
    {
        if (Value.m_bIsNegatif)
        {
            res.m_sValue = "-";
        }
        // Empty integer digits are written as "0", so a fraction never starts with a bare point.
        if (__Global.ElLength(Value.m_sInt) == 0)
        {
            res.m_sValue = res.m_sValue + "0";
        }
        else
        {
            res.m_sValue = res.m_sValue + Value.m_sInt;
        }
        if (__Global.ElLength(Value.m_sFraction) != 0)
        {
            res.m_sValue = res.m_sValue + "." + Value.m_sFraction;
        }
    }
    return res;
  }
  
  /// <summary>
  /// Takes the text from SBConstants.BooleanStrings, index 1 for true and 0 for false; the NaN flag
  /// is copied from the input.
  /// </summary>
  protected internal TElString string_func(TElBoolean Value)
  {
    TElString res = new TElString();
    
    res.m_sValue = SBConstants.__Global.BooleanStrings[Value.GetValue() == true ? 1 : 0];
    res.m_bIsNaN = Value.IsNaN();
    return res;
  }
  
  /// <summary>
  /// The string value of a single node comes from XGetNodeValue.
  /// </summary>
  protected internal TElString string_func(SBXMLCore.TElXMLDOMNode Value)
  {
    TElString res = new TElString();
    
    res.m_sValue = __Global.XGetNodeValue(Value);
    res.m_bIsNaN = false;
    return res;
  }
  
  /// <summary>
  /// A non-empty node set becomes the string value of its first node.
  /// </summary>
  protected internal TElString string_func(SBLists.ArrayList Value)
  {
    TElString res = new TElString();
    
    if (Value.Count > 0)
    {
        res.m_sValue = __Global.XGetNodeValue(Value[0] as SBXMLCore.TElXMLDOMNode);
    }
    else
    {
        /// List may be empty on iterating
        res.m_sValue = "false";
    }
    res.m_bIsNaN = false;
    
    return res;
  }
  
  /// <summary>
  /// concat(): joins the m_sValue of each TElString in List, in order; every item must be a
  /// TElString. The first NaN item makes the whole result NaN and ends the loop.
  /// </summary>
  protected internal TElString concat_func(SBLists.ArrayList List)
  {
    int i;
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    for (i = 0; i < List.Count; i++)
    {
        if ((List[i] as TElString).IsNaN())
        {
            res.m_bIsNaN = true;
            return res;
        }
        else
        {
            res.m_sValue = res.m_sValue + (List[i] as TElString).m_sValue;
        }
    }
    return res;
  }
  
  /// <summary>
  /// starts-with(): compares the first Length(sValue2) characters of sValue1 with sValue2, so "abc"
  /// and "ab" give true. Either operand being NaN gives false, not NaN.
  /// </summary>
  protected internal TElBoolean starts_with_func(TElString sValue1, TElString sValue2)
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bIsNaN = false;
    res.m_bValue = false;
    if (!sValue1.IsNaN() && !sValue2.IsNaN())
    {
        res.m_bValue = __Global.XElCopy(sValue1.m_sValue, 0, __Global.ElLength(sValue2.m_sValue)) == sValue2.m_sValue;
    }
    return res;
  }
  
  /// <summary>
  /// contains(): XElPos looks for sValue2 inside sValue1 and returns a zero-based index, so any
  /// index of zero or more means it was found.
  /// </summary>
  protected internal TElBoolean contains_func(TElString sValue1, TElString sValue2)
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bIsNaN = false;
    res.m_bValue = false;
    if (!sValue1.IsNaN() && !sValue2.IsNaN())
    {
        res.m_bValue = __Global.XElPos(sValue2.GetValue(), sValue1.GetValue()) >= 0;
    }
    
    return res;
  }
  
  /// <summary>
  /// substring-before(): the text ahead of the first occurrence of sValue2; for "1999/04/01" and
  /// "/" pos is 4 and the result is "1999". NaN input or no occurrence leaves m_sValue as the new
  /// TElString holds it.
  /// </summary>
  protected internal TElString substring_before_func(TElString sValue1, TElString sValue2)
  {
    int pos;
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    if (sValue1.IsNaN() || sValue2.IsNaN())
    {
        return res;
    }
    
    pos = __Global.XElPos(sValue2.GetValue(), sValue1.GetValue());
    if (pos >= 0)
    {
        res.m_sValue = __Global.XElCopy(sValue1.GetValue(), 0, (pos - 0));
    }
    return res;
  }
  
  /// <summary>
  /// substring-after(): copies from just past the match to the end. The length works out to
  /// Length(sValue1) - pos - Length(sValue2), so for "1999/04/01" and "/" with pos 4 the copy takes
  /// 5 characters from index 5 and gives "04/01".
  /// </summary>
  protected internal TElString substring_after_func(TElString sValue1, TElString sValue2)
  {
    int pos;
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    if (sValue1.IsNaN() || sValue2.IsNaN())
    {
        return res;
    }
    
    pos = __Global.XElPos(sValue2.GetValue(), sValue1.GetValue());
    if (pos >= 0)
    {
        res.m_sValue = __Global.XElCopy(sValue1.GetValue(), (pos + __Global.ElLength(sValue2.GetValue())), (__Global.ElLength(sValue1.GetValue()) - (pos + 1 + __Global.ElLength(sValue2.GetValue())) + 1));
    }
    return res;
  }
  
  /// <summary>
  /// substring(): start and length are rounded first, then the 1-based start becomes a 0-based
  /// index. For "12345" with 2 and 3 the copy takes 3 characters from index 1, giving "234". With
  /// no length, or a NaN length, the rest of the string from the start is taken.
  /// </summary>
  protected internal TElString substring_func(TElString sValue, TElNumber nValue1, TElNumber nValue2)
  {
    TElNumber tmpNumber1, tmpNumber2;
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    if (sValue.IsNaN() || nValue1.IsNaN())
    {
        return res;
    }
    
    tmpNumber1 = this.round_func(nValue1);
    tmpNumber2 = nValue2 != null ? this.round_func(nValue2) : null;
    // A null nValue2 means the optional length argument was not given.
    if (tmpNumber2 == null || (tmpNumber2 != null && tmpNumber2.IsNaN()))
    {
        res.m_sValue = __Global.XElCopy(sValue.m_sValue, (tmpNumber1.GetInteger() - 1), __Global.ElLength(sValue.m_sValue) - (tmpNumber1.GetInteger() - 1));
    }
    else
    {
        res.m_sValue = __Global.XElCopy(sValue.m_sValue, (tmpNumber1.GetInteger() - 1), tmpNumber2.GetInteger());
    }
    // Both rounded temporaries are freed here; tmpNumber2 is null when no length was passed.
    object temp = tmpNumber1;
    SBUtils.__Global.FreeAndNil(ref temp);
    tmpNumber1 = (TElNumber)(temp);
    temp = tmpNumber2;
    SBUtils.__Global.FreeAndNil(ref temp);
    tmpNumber2 = (TElNumber)(temp);
    return res;
  }
  
  /// <summary>
  /// string-length(): with no argument, or a NaN one, measures the string value of Context instead.
  /// </summary>
  protected internal TElNumber string_length_func(SBXMLCore.TElXMLDOMNode Context, TElString sValue)
  {
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = false;
    
    if (sValue == null || sValue.m_bIsNaN)
    {
        res.SetReal(__Global.ElLength(__Global.XGetNodeValue(Context)));
    }
    else
    {
        res.SetReal(__Global.ElLength(sValue.m_sValue));
    }
    
    return res;
  }
  
  /// <summary>
  /// normalize-space(): trims both ends, then collapses each run of XML whitespace into one space,
  /// so "  a \t b  " becomes "a b". With no argument, or a NaN one, it uses the string value of
  /// Context.
  /// </summary>
  protected internal TElString normalize_space_func(SBXMLCore.TElXMLDOMNode Context, TElString sValue)
  {
    int i;
    bool was_space;
    StringBuilder sb;
    string sTmp;
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    /// get value to work
    if (sValue == null || sValue.m_bIsNaN)
    {
        sTmp = CutSpaceHead(CutSpaceTail(__Global.XGetNodeValue(Context)));
    }
    else
    {
        sTmp = CutSpaceHead(CutSpaceTail(sValue.m_sValue));
    }
    
    /// do normalization
    was_space = false;
    sb = new StringBuilder();
    for (i = 0; i < __Global.ElLength(sTmp); i++)
    {
        if (IsWhitespaceChar(sTmp[i]))
        {
            // was_space keeps only the first blank of each run; trimming beforehand ensures no run
            // touches either end.
            if (!was_space)
            {
                sb.Append(' ');
                was_space = true;
            }
        }
        else
        {
            was_space = false;
            sb.Append(sTmp[i]);
        }
    }
    res.m_sValue = sb.ToString();
    SBUtils.__Global.ReleaseString(ref sTmp);
    return res;
  }
  
  /// <summary>
  /// translate(): each character of sValue1 is looked up in sValue2. At its first index j it
  /// becomes sValue3[j], or it is dropped when sValue3 has no character at j; characters not found
  /// in sValue2 pass through unchanged. translate("--aaa--", "abc-", "ABC") gives "AAA". NaN flags
  /// are not checked.
  /// </summary>
  protected internal TElString translate_func(TElString sValue1, TElString sValue2, TElString sValue3)
  {
    int i;
    int j;
    bool found;
    TElString res = new TElString();
    
    res.m_bIsNaN = false;
    for (i = 0; i < __Global.ElLength(sValue1.m_sValue); i++)
    {
        found = false;
        for (j = 0; j < __Global.ElLength(sValue2.m_sValue); j++)
        {
            if (sValue1.m_sValue[i] == sValue2.m_sValue[j])
            {
                if (j <= __Global.ElLength(sValue3.m_sValue) - 1)
                {
                    res.m_sValue = res.m_sValue + new string(sValue3.m_sValue[j], 1);
                }
                found = true;
                break;
            }
        }
        if (!found)
        {
            res.m_sValue = res.m_sValue + new string(sValue1.m_sValue[i], 1);
        }
    }
    return res;
  }
  
  /// <summary>
  /// A number is true when it is non-zero; NaN is carried in the flag rather than forcing false.
  /// </summary>
  protected internal TElBoolean boolean_func(TElNumber Value)
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bValue = Value.GetReal() != 0;
    res.m_bIsNaN = Value.IsNaN();
    return res;
  }
  
  /// <summary>
  /// A string is true when it is non-empty.
  /// </summary>
  protected internal TElBoolean boolean_func(TElString Value)
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bValue = __Global.ElLength(Value.GetValue()) > 0;
    res.m_bIsNaN = Value.IsNaN();
    return res;
  }
  
  /// <summary>
  /// A node is true when its string value is non-empty.
  /// </summary>
  protected internal TElBoolean boolean_func(SBXMLCore.TElXMLDOMNode Value)
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bValue = __Global.ElLength(__Global.XGetNodeValue(Value)) > 0;
    res.m_bIsNaN = false;
    return res;
  }
  
  /// <summary>
  /// A node set is true when it holds at least one node.
  /// </summary>
  protected internal TElBoolean boolean_func(SBLists.ArrayList Value)
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bValue = Value.Count != 0;
    res.m_bIsNaN = false;
    return res;
  }
  
  protected internal TElBoolean true_func()
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bValue = true;
    res.m_bIsNaN = false;
    return res;
  }
  
  protected internal TElBoolean false_func()
  {
    TElBoolean res = new TElBoolean();
    
    res.m_bValue = false;
    res.m_bIsNaN = false;
    return res;
  }
  
  /// <summary>
  /// lang(): looks for an xml:lang attribute on Context, then on its parent only, and compares the
  /// first one found with the argument for exact equality. With no such attribute on either level
  /// the result is false. Context must not be null.
  /// </summary>
  protected internal TElBoolean lang_func(SBXMLCore.TElXMLDOMNode Context, TElString sValue)
  {
    int i;
    TElBoolean res = new TElBoolean();
    
    res.m_bIsNaN = false;
    res.m_bValue = false;
    
    if (Context.Attributes != null)
    {
        for (i = 0; i < Context.Attributes.Length; i++)
        {
            if (Context.Attributes[i].NodeName == "xml:lang")
            {
                res.m_bValue = Context.Attributes[i].NodeValue == sValue.GetValue();
                return res;
            }
        }
    }
    if (Context.ParentNode != null && Context.ParentNode.Attributes != null)
    {
        for (i = 0; i < Context.ParentNode.Attributes.Length; i++)
        {
            if (Context.ParentNode.Attributes[i].NodeName == "xml:lang")
            {
                res.m_bValue = Context.ParentNode.Attributes[i].NodeValue == sValue.GetValue();
                return res;
            }
        }
    }
    
    return res;
  }
  
  /// <summary>
  /// true becomes 1 and false becomes 0, with no fraction; NaN is carried over.
  /// </summary>
  protected internal TElNumber number_func(TElBoolean Value)
  {
    TElNumber res = new TElNumber();
    
    res.m_sFraction = "";
    if (Value.GetValue())
    {
        res.m_sInt = "1";
    }
    else
    {
        res.m_sInt = "0";
    }
    res.m_bIsNaN = Value.IsNaN();
    return res;
  }
  
  /// <summary>
  /// Converts a string by trimming it, taking a leading '-' as the sign, and parsing the rest
  /// through TElNumberNode.CreateNode, whose number parts are then copied. An empty or all-blank
  /// string yields integer digits "0" rather than NaN, and text the parser rejects yields NaN.
  /// </summary>
  protected internal TElNumber number_func(TElString Value)
  {
    TElXPathNode tmpNode;
    string sTmp;
    TElNumber res = new TElNumber();
    res.m_bIsNaN = Value.m_bIsNaN;
    if (res.m_bIsNaN)
    {
        return res;
    }

    /// get value to work
    sTmp = CutSpaceTail(CutSpaceHead(Value.GetValue()));
    /// empty?
    if (sTmp == null || sTmp.Length == 0)
    {
        res.m_sInt = "0";
        return res;
    }
    if (sTmp[0] == '-')
    {
        // The sign is stripped before parsing, so the parser only sees the unsigned part.
        res.m_bIsNegatif = true;
        sTmp = __Global.XElCopy(sTmp, 1, __Global.ElLength(sTmp) - 1);
    }
    /// must be Number?
    tmpNode = TElNumberNode.CreateNode(sTmp, null);
    if (tmpNode == null)
    {
        res.m_bIsNaN = true;
    }
    else
    {
        res.m_sInt = (tmpNode as TElNumberNode).Number.m_sInt;
        res.m_sFraction = (tmpNode as TElNumberNode).Number.m_sFraction;
        // The temporary parse node is freed once its digit parts have been copied.
        object temp = tmpNode;
        SBUtils.__Global.FreeAndNil(ref temp);
        tmpNode = (TElXPathNode)(temp);
    }
    SBUtils.__Global.ReleaseString(ref sTmp);
    return res;
  }
  
  /// <summary>
  /// Number of a node: its string value converted by the string overload.
  /// </summary>
  protected internal TElNumber number_func(SBXMLCore.TElXMLDOMNode Value)
  {
    TElString tmpString;
    TElNumber res;
    
    tmpString = this.string_func(Value);
    res = this.number_func(tmpString);
    object temp = tmpString;
    SBUtils.__Global.FreeAndNil(ref temp);
    tmpString = (TElString)(temp);
    return res;
  }
  
  /// <summary>
  /// Number of a node set: the string value of its first node, or the string "false" for an empty
  /// set, converted by the string overload.
  /// </summary>
  protected internal TElNumber number_func(SBLists.ArrayList Value)
  {
    TElString tmpString;
    TElNumber res;
    
    tmpString = this.string_func(Value);
    res = this.number_func(tmpString);
    object temp = tmpString;
    SBUtils.__Global.FreeAndNil(ref temp);
    tmpString = (TElString)(temp);
    return res;
  }
  
  /// <summary>
  /// sum(): adds the number value of each node in List; every item must be a TElXMLDOMNode. The
  /// first node whose value is NaN makes the sum NaN and stops the loop; an empty list gives 0.
  /// </summary>
  protected internal TElNumber sum_func(SBLists.ArrayList List)
  {
    int i;
    TElNumber tmpNumber;
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = false;
    res.SetReal(0);
    for (i = 0; i < List.Count; i++)
    {
        tmpNumber = this.number_func(List[i] as SBXMLCore.TElXMLDOMNode);
        if (tmpNumber.m_bIsNaN)
        {
            res.m_bIsNaN = true;
            object temp = tmpNumber;
            SBUtils.__Global.FreeAndNil(ref temp);
            tmpNumber = (TElNumber)(temp);
            return res;
        }
        else
        {
            res.SetReal(res.GetReal() + tmpNumber.GetReal());
            object temp = tmpNumber;
            SBUtils.__Global.FreeAndNil(ref temp);
            tmpNumber = (TElNumber)(temp);
        }
    }
    return res;
  }
  
  /// <summary>
  /// floor(): integers pass through unchanged; otherwise the result is GetInteger() for positive
  /// values and GetInteger() - 1 for negative ones. Reading GetInteger as the part before the
  /// point, 2.7 gives 2 and -2.7 gives -3.
  /// </summary>
  protected internal TElNumber floor_func(TElNumber nValue)
  {
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = nValue.m_bIsNaN;
    if (res.m_bIsNaN)
    {
        return res;
    }
    
    if (nValue.IsInteger())
    {
        res.SetReal(nValue.GetReal());
    }
    else
    if (nValue.m_bIsNegatif)
    {
        res.SetReal(nValue.GetInteger() - 1);
    }
    else
    {
        res.SetReal(nValue.GetInteger());
    }
    
    return res;
  }
  
  /// <summary>
  /// ceiling(): the opposite adjustment, so under the same reading of GetInteger, 2.3 gives 3 and
  /// -2.3 gives -2.
  /// </summary>
  protected internal TElNumber ceiling_func(TElNumber nValue)
  {
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = nValue.m_bIsNaN;
    if (res.m_bIsNaN)
    {
        return res;
    }
    
    if (nValue.IsInteger())
    {
        res.SetReal(nValue.GetReal());
    }
    else
    if (nValue.m_bIsNegatif)
    {
        res.SetReal(nValue.GetInteger());
    }
    else
    {
        res.SetReal(nValue.GetInteger() + 1);
    }
    
    return res;
  }
  
  /// <summary>
  /// round(): halves go up toward positive infinity. Reading GetInteger as the part before the
  /// point, 2.4 gives 2 and 2.5 gives 3; -2.5 stays -2 because it is not below -2.5, and -2.6 gives
  /// -3.
  /// </summary>
  protected internal TElNumber round_func(TElNumber nValue)
  {
    TElNumber res = new TElNumber();
    
    res.m_bIsNaN = nValue.m_bIsNaN;
    if (res.m_bIsNaN)
    {
        return res;
    }
    
    if (!nValue.m_bIsNegatif)
    {
        if (nValue.GetReal() < nValue.GetInteger() + 0.5)
        {
            res.SetReal(nValue.GetInteger());
        }
        else
        {
            res.SetReal(nValue.GetInteger() + 1);
        }
    }
    else
    {
        if (nValue.GetReal() >= nValue.GetInteger() - 0.5)
        {
            res.SetReal(nValue.GetInteger());
        }
        else
        {
            res.SetReal(nValue.GetInteger() - 1);
        }
    }
    
    return res;
  }
  
  /// <summary>
  /// Starts as tnBase with empty child and owned lists. While the kind is tnBase, GetResult throws
  /// and the typed getters return NaN or null.
  /// </summary>
  public TElXPathNode(TElXPath XPath)
  {
    this.m_XPath = XPath;
    this.m_iNodeType = tnBase;
    this.m_listChilds = new SBLists.ArrayList();
    this.FOwnedObjects = new SBLists.ArrayList();
  }

  /// <summary>
  /// Frees the child expression nodes, then the owned helper objects, before the inherited
  /// clean-up. Compound text nodes handed out by ProcessTextType are freed here too, so result
  /// lists holding them must not be used after this node is destroyed.
  /// </summary>
  public override void Destroy()
  {
    int i;
    
    for (i = 0; i < this.m_listChilds.Count; i++)
    {
        TElXPathNode.DestroyNode(this.m_listChilds[i] as TElXPathNode);
    }
    object temp = m_listChilds;
    SBUtils.__Global.FreeAndNil(ref temp);
    this.m_listChilds = (SBLists.ArrayList)(temp);
    
    /// destroying owned objects
    for (i = 0; i < this.FOwnedObjects.Count; i++)
    {
        (this.FOwnedObjects[i] as SBXMLCore.TElXMLDOMNode).Free();
    }
    temp = FOwnedObjects;
    SBUtils.__Global.FreeAndNil(ref temp);
    this.FOwnedObjects = (SBLists.ArrayList)(temp);
    
    // The evaluator is only dropped here, not freed; this node does not own it.
    this.m_XPath = null;
    
    base.Destroy();
  }
  
  /// <summary>
  /// Frees Node when it is not null. Node is passed by value, so clearing the local does not reset
  /// the caller's reference.
  /// </summary>
  public static void DestroyNode(TElXPathNode Node)
  {
    if (Node != null)
    {
        object temp = Node;
        SBUtils.__Global.FreeAndNil(ref temp);
        Node = (TElXPathNode)(temp);
    }
  }
  
  /// <summary>
  /// Node set result for path, union, predicate and filter kinds, each computed by its own class
  /// from the context list List. A function call is evaluated with List[0] as its context node, so
  /// List must not be empty. All other kinds return null.
  /// </summary>
  public SBLists.ArrayList GetResultList(SBLists.ArrayList List)
  {
    int iRTypeRes = 0;
    TElBoolean tmpBoolean;
    TElNumber tmpNumber;
    TElString tmpString;
    SBLists.ArrayList res = null;
    switch (this.m_iNodeType)
    {
        case tnUnionExpr:
            res = (this as TElUnionExprNode).GetResList(List);
            break;
        case tnPathExpr:
            res = (this as TElPathExprNode).GetResList(List);
            break;
        case tnAbsoluteLocationPath:
            res = (this as TElAbsoluteLocationPathNode).GetResList(List);
            break;
        case tnRelativeLocationPath:
            res = (this as TElRelativeLocationPathNode).GetResList(List);
            break;
        case tnPredicate:
            res = (this as TElPredicateNode).GetResList(List);
            break;
        case tnFilterExpr:
            res = (this as TElFilterExprNode).GetResList(List);
            break;
        case tnFunctionCall:
            tmpString = null;
            tmpBoolean = null;
            tmpNumber = null;
        // Only the node set output is kept; any boolean, number or string the call produced is
        // freed in finally, even if the call throws.
        try {
            (this as TElFunctionCallNode).GetResult(List[0] as SBXMLCore.TElXMLDOMNode, List, ref iRTypeRes, ref res, ref tmpBoolean, ref tmpNumber, ref tmpString);
        } finally {
            object temp = tmpBoolean;
            SBUtils.__Global.FreeAndNil(ref temp);
            tmpBoolean = (TElBoolean)(temp);
            temp = tmpNumber;
            SBUtils.__Global.FreeAndNil(ref temp);
            tmpNumber = (TElNumber)(temp);
            temp = tmpString;
            SBUtils.__Global.FreeAndNil(ref temp);
            tmpString = (TElString)(temp);
        }
            break;
    }
    return res;
  }
  
  /// <summary>
  /// Number kinds are computed by their own classes. The other listed kinds go through GetResult,
  /// and whatever kind it reports is converted with number_func; a number result arrives directly
  /// in res. A missing value or an unlisted kind gives NaN, so the caller always gets an object to
  /// own.
  /// </summary>
  public TElNumber GetResultNumber(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List)
  {
    int iRTypeRes = 0;
    TElBoolean tmpBoolean;
    TElString tmpString;
    SBLists.ArrayList tmpList;
    TElNumber res = null;

    switch (this.m_iNodeType)
    {
        case tnAdditiveExpr:
            res = (this as TElAdditiveExprNode).GetResNumber(Context, List);
            break;
        case tnMultiplicativeExpr:
            res = (this as TElMultiplicativeExprNode).GetResNumber(Context, List);
            break;
        case tnUnaryExpr:
            res = (this as TElUnaryExprNode).GetResNumber(Context, List);
            break;
        case tnNumber:
            res = (this as TElNumberNode).GetResNumber();
            break;
        case tnOrExpr:
        case tnAndExpr:
        case tnEqualityExpr:
        case tnRelationalExpr:
        case tnUnionExpr:
        case tnPathExpr:
        case tnAbsoluteLocationPath:
        case tnRelativeLocationPath:
        case tnFunctionCall:
        case tnPredicate:
        case tnFilterExpr:
        case tnLiteral:
            res = null;
            tmpString = null;
            tmpBoolean = null;
            tmpList = null;
            this.GetResult(Context, List, ref iRTypeRes, ref tmpList, ref tmpBoolean, ref res, ref tmpString);
            // Each converted temporary is freed after use, and res is a fresh object owned by the
            // caller.
            if (iRTypeRes == XPATH_NODESET)
            {
                if (tmpList != null)
                {
                    res = this.number_func(tmpList);
                    object temp = tmpList;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpList = (SBLists.ArrayList)(temp);
                }
                else
                {
                    res = new TElNumber();
                    res.m_bIsNaN = true;
                }
            }
            else
            if (iRTypeRes == XPATH_BOOLEAN)
            {
                if (tmpBoolean != null)
                {
                    res = this.number_func(tmpBoolean);
                    object temp = tmpBoolean;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpBoolean = (TElBoolean)(temp);
                }
                else
                {
                    res = new TElNumber();
                    res.m_bIsNaN = true;
                }
            }
            else
            if (iRTypeRes == XPATH_STRING)
            {
                if (tmpString != null)
                {
                    res = this.number_func(tmpString);
                    object temp = tmpString;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpString = (TElString)(temp);
                }
                else
                {
                    res = new TElNumber();
                    res.m_bIsNaN = true;
                }
            }
            if (res == null)
            {
                res = new TElNumber();
                res.m_bIsNaN = true;
            }
            break;
        default:
            res = new TElNumber();
            res.m_bIsNaN = true;
            break;
    }
    return res;
  }
  
  /// <summary>
  /// Same scheme for booleans: logic and comparison kinds are computed directly, the rest are
  /// evaluated by GetResult and converted with boolean_func, and NaN marks a missing value.
  /// </summary>
  public TElBoolean GetResultBoolean(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List)
  {
    int iRTypeRes = 0;
    SBLists.ArrayList tmpList;
    TElNumber tmpNumber;
    TElString tmpString;
    TElBoolean res = null;
    switch (this.m_iNodeType)
    {
        case tnOrExpr:
            res = (this as TElOrExprNode).GetResBoolean(Context, List);
            break;
        case tnAndExpr:
            res = (this as TElAndExprNode).GetResBoolean(Context, List);
            break;
        case tnEqualityExpr:
            res = (this as TElEqualityExprNode).GetResBoolean(Context, List);
            break;
        case tnRelationalExpr:
            res = (this as TElRelationalExprNode).GetResBoolean(Context, List);
            break;
        case tnUnionExpr:
        case tnPathExpr:
        case tnAbsoluteLocationPath:
        case tnRelativeLocationPath:
        case tnPredicate:
        case tnFilterExpr:
        case tnLiteral:
        case tnNumber:
        case tnAdditiveExpr:
        case tnMultiplicativeExpr:
        case tnUnaryExpr:
        case tnFunctionCall:
            tmpList = null;
            res = null;
            tmpNumber = null;
            tmpString = null;
            this.GetResult(Context, List, ref iRTypeRes, ref tmpList, ref res, ref tmpNumber, ref tmpString);
            if (iRTypeRes == XPATH_NODESET)
            {
                if (tmpList != null)
                {
                    res = this.boolean_func(tmpList);
                    object temp = tmpList;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpList = (SBLists.ArrayList)(temp);
                }
                else
                {
                    res = new TElBoolean();
                    res.m_bIsNaN = true;
                }
            }
            else
            if (iRTypeRes == XPATH_NUMBER)
            {
                if (tmpNumber != null)
                {
                    res = this.boolean_func(tmpNumber);
                    object temp = tmpNumber;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpNumber = (TElNumber)(temp);
                }
                else
                {
                    res = new TElBoolean();
                    res.m_bIsNaN = true;
                }
            }
            else
            if (iRTypeRes == XPATH_STRING)
            {
                if (tmpString != null)
                {
                    res = this.boolean_func(tmpString);
                    object temp = tmpString;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpString = (TElString)(temp);
                }
                else
                {
                    res = new TElBoolean();
                    res.m_bIsNaN = true;
                }
            }
            if (res == null)
            {
                res = new TElBoolean();
                res.m_bIsNaN = true;
            }
            break;
        default:
            res = new TElBoolean();
            res.m_bIsNaN = true;
            break;
    }
    return res;
  }
  
  /// <summary>
  /// Same scheme for strings: a literal copies its text directly, the rest are evaluated by
  /// GetResult and converted with string_func, and NaN marks a missing value.
  /// </summary>
  public TElString GetResultString(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList List)
  {
    int iRTypeRes = 0;
    TElNumber tmpNumber;
    TElBoolean tmpBoolean;
    SBLists.ArrayList tmpList;
    TElString res = null;
    switch (this.m_iNodeType)
    {
        case tnLiteral:
            res = new TElString();
            res.m_bIsNaN = false;
            res.m_sValue = (this as TElLiteralNode).sLiteral;
            break;
        case tnOrExpr:
        case tnAndExpr:
        case tnEqualityExpr:
        case tnRelationalExpr:
        case tnUnionExpr:
        case tnPathExpr:
        case tnAbsoluteLocationPath:
        case tnRelativeLocationPath:
        case tnPredicate:
        case tnFilterExpr:
        case tnNumber:
        case tnAdditiveExpr:
        case tnMultiplicativeExpr:
        case tnUnaryExpr:
        case tnFunctionCall:
            res = null;
            tmpNumber = null;
            tmpBoolean = null;
            tmpList = null;
            this.GetResult(Context, List, ref iRTypeRes, ref tmpList, ref tmpBoolean, ref tmpNumber, ref res);
            if (iRTypeRes == XPATH_NODESET)
            {
                if (tmpList != null)
                {
                    res = this.string_func(tmpList);
                    object temp = tmpList;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpList = (SBLists.ArrayList)(temp);
                }
                else
                {
                    res = new TElString();
                    res.m_bIsNaN = true;
                }
            }
            else
            if (iRTypeRes == XPATH_BOOLEAN)
            {
                if (tmpBoolean != null)
                {
                    res = this.string_func(tmpBoolean);
                    object temp = tmpBoolean;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpBoolean = (TElBoolean)(temp);
                }
                else
                {
                    res = new TElString();
                    res.m_bIsNaN = true;
                }
            }
            else
            if (iRTypeRes == XPATH_NUMBER)
            {
                if (tmpNumber != null)
                {
                    res = this.string_func(tmpNumber);
                    object temp = tmpNumber;
                    SBUtils.__Global.FreeAndNil(ref temp);
                    tmpNumber = (TElNumber)(temp);
                }
                else
                {
                    res = new TElString();
                    res.m_bIsNaN = true;
                }
            }
            if (res == null)
            {
                res = new TElString();
                res.m_bIsNaN = true;
            }
            break;
        default:
            res = new TElString();
            res.m_bIsNaN = true;
            break;
    }
    return res;
  }
  
  /// <summary>
  /// Evaluates any supported kind and reports it as one of four result types: all outputs are
  /// reset, iType names the one that was filled in, and the caller frees it. Each kind is routed to
  /// the typed getter that computes that kind directly, so GetResult and the getters do not call
  /// each other in a loop for these kinds. An unknown kind throws EElXMLPathError.
  /// </summary>
  public void GetResult(SBXMLCore.TElXMLDOMNode Context, SBLists.ArrayList InList, ref int iType, ref SBLists.ArrayList List, ref TElBoolean Boolean, ref TElNumber Number, ref TElString sString)
  {
    SBLists.ArrayList Res;

    List = null;
    Boolean = null;
    Number = null;
    sString = null;
    iType = XPATH_UNDEFINED;

    switch (this.m_iNodeType)
    {
        case tnFilterExpr:
        case tnPathExpr:
        case tnAbsoluteLocationPath:
        case tnRelativeLocationPath:
        case tnUnionExpr:
            iType = XPATH_NODESET;
            // Path kinds take a node list as context, so the single context node is wrapped in a
            // temporary one-element list, which is freed once the result is built.
            Res = new SBLists.ArrayList();
            Res.Add(Context);
            List = this.GetResultList(Res);
            object temp = Res;
            SBUtils.__Global.FreeAndNil(ref temp);
            Res = (SBLists.ArrayList)(temp);
            break;
        case tnOrExpr:
        case tnAndExpr:
        case tnEqualityExpr:
        case tnRelationalExpr:
            iType = XPATH_BOOLEAN;
            Boolean = this.GetResultBoolean(Context, InList);
            break;
        case tnNumber:
        case tnAdditiveExpr:
        case tnMultiplicativeExpr:
        case tnUnaryExpr:
            iType = XPATH_NUMBER;
            Number = this.GetResultNumber(Context, InList);
            break;
        case tnLiteral:
            iType = XPATH_STRING;
            sString = this.GetResultString(Context, List);
            break;
        // Function calls and variable references fill the outputs and iType themselves through
        // GetResultLocal.
        case tnFunctionCall:
            (this as TElFunctionCallNode).GetResultLocal(Context, InList, ref iType, ref List, ref Boolean, ref Number, ref sString);
            break;
        case tnVariableReference:
            (this as TElVariableReferenceNode).GetResultLocal(Context, InList, ref iType, ref List, ref Boolean, ref Number, ref sString);
            break;
        default:
            throw new SBXMLDefs.EElXMLPathError(725082, "Invalid node type");
    }
  }
}
}
