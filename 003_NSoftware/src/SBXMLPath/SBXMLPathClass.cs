/*
 * Parses XPath location-path and primary-expression text into trees of TElXPathNode objects, and
 * evaluates a single step against a list of DOM nodes. TElLocationPathNode picks absolute or
 * relative parsing by the leading character, TElStepNode.CreateNode splits a step into an axis, a
 * node test and an optional bracketed predicate, and TElPrimaryExprNode tries its alternatives in
 * a fixed order. At evaluation, TElStepNode.GetResList expands each context node along the axis
 * into a working list, filters it by the node test, then hands it to the first predicate child if
 * there is one. The static holder classes supply the short codes for node, axis and node-test
 * kinds.
 */
namespace SBXMLPath
{
	/// <summary>
	/// Has no state of its own; its static CreateNode only dispatches on the first character.
	/// </summary>
	public class TElLocationPathNode : TElXPathNode
	{
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{			
			// Both ends are trimmed first, so a query of only spaces is empty too and gives null.
			sQuery = TElXPathNode.CutSpaceTail(TElXPathNode.CutSpaceHead(sQuery));
			TElXPathNode tmpResult = null;
			if (__Global.ElLength(sQuery) == 0)
			{
				return tmpResult;
			}
			// A leading slash marks an absolute path, so "//a" goes to the absolute parser as well
			// as "/a"; anything else, such as "a/b" or "../c", is relative.
			if (sQuery[0] == '/')
			{
				tmpResult = TElAbsoluteLocationPathNode.CreateNode(sQuery, XPath);
			}
			else
			{
				tmpResult = TElRelativeLocationPathNode.CreateNode(sQuery, XPath);
			}
			return tmpResult;
		}
		
		public TElLocationPathNode(TElXPath XPath) : base(XPath)
		{
		}
	}

	/// <summary>
	/// Holds one step: the axis code, the node-test kind and, for name tests, a prefix and local
	/// name. A predicate, if parsed, is stored as the first entry of m_listChilds and is applied in
	/// GetResList.
	/// </summary>
	public class TElStepNode : TElXPathNode
	{
		/// <summary>
		/// A TElAxisType code; GetResList returns early on any value it has no case for.
		/// </summary>
		private short m_nAxis;
		
		/// <summary>
		/// A TElNodeTestType code that selects the filter GetResList applies after the axis.
		/// </summary>
		private short m_nNodeTestType;
		
		/// <summary>
		/// Namespace prefix for name tests; for processing-instruction('x') tests it holds the
		/// literal target instead.
		/// </summary>
		private string m_sNodeTestNamePrefix;
		
		/// <summary>
		/// Local name for name tests, or "*" for a wildcard; empty for node-type tests.
		/// </summary>
		private string m_sNodeTestNameLocalName;
		
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseString(ref m_sNodeTestNamePrefix);
			SBUtils.__Global.ReleaseString(ref m_sNodeTestNameLocalName);
			base.Destroy();
		}
		
		public TElStepNode(TElXPath XPath) : base(XPath)
		{
			// The defaults amount to self::node(), the same step that "." produces.
			m_iNodeType = TXPathNodeType.ntStep;
			m_nAxis = TElAxisType.ntSelf;
			m_nNodeTestType = TElNodeTestType.ntNodeType;
			m_sNodeTestNamePrefix = SBXMLDefs.__Global.EmptyXMLString;
			m_sNodeTestNameLocalName = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// Returns a new step node, or null when the text isn't a valid step; any partly built node
		/// is destroyed before null is returned.
		/// </summary>
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{			
			string sQueryTmp = null;
			int i = 0;
			string sTest = null;
			string sName = null;
			string sRest = null;
			string sLiteral = null;
			string sNCName = null;
			TElStepNode tmpResult = null;
			try
			{
				sQuery = TElXPathNode.CutSpaceHead(sQuery);
				sQuery = TElXPathNode.CutSpaceTail(sQuery);
				sQueryTmp = sQuery;
				// The "." abbreviation becomes self::node().
				if (sQueryTmp == ".")
				{
					tmpResult = new TElStepNode(XPath);
					tmpResult.m_nAxis = TElAxisType.ntSelf;
					tmpResult.m_nNodeTestType = TElNodeTestType.ntNodeType;
					tmpResult.m_sNodeTestNamePrefix = "";
					tmpResult.m_sNodeTestNameLocalName = "";
				}
				else if (sQueryTmp == "..")
				{
					tmpResult = new TElStepNode(XPath);
					tmpResult.m_nAxis = TElAxisType.ntParent;
					tmpResult.m_nNodeTestType = TElNodeTestType.ntNodeType;
					tmpResult.m_sNodeTestNamePrefix = "";
					tmpResult.m_sNodeTestNameLocalName = "";
				}
				else if (sQueryTmp == "")
				{
					tmpResult = new TElStepNode(XPath);
					tmpResult.m_nAxis = TElAxisType.ntDescendantOrSelf;
					tmpResult.m_nNodeTestType = TElNodeTestType.ntNodeType;
					tmpResult.m_sNodeTestNamePrefix = "";
					tmpResult.m_sNodeTestNameLocalName = "";
				}
				else
				{
					sName = "";
					// Looks for "::" only before the first '[', so colons inside a predicate are
					// never taken as an axis separator. A single ':' ends the scan without an
					// axis, leaving "ns:a" whole for the name test. Example: "child::a[1]" meets
					// ':' at index 5 followed by ':', so sName is "child" and the rest is "a[1]".
					for (i = 0; i < __Global.ElLength(sQueryTmp); i++)
					{
						if (sQueryTmp[i] == ':')
						{
							if (i + 1 < __Global.ElLength(sQueryTmp) && sQueryTmp[i + 1] == ':')
							{
								sName = TElXPathNode.CutSpaceTail(__Global.XElCopy(sQueryTmp, 0, i));
								sQueryTmp = TElXPathNode.CutSpaceHead(__Global.XElCopy(sQueryTmp, i + 2, __Global.ElLength(sQueryTmp) - (i + 2)));
							}
							break;
						}
						if (sQueryTmp[i] == '[')
						{
							break;
						}
					}
					tmpResult = new TElStepNode(XPath);
					if (__Global.ElLength(sName) > 0)
					{
						if (sName == "ancestor")
						{
							tmpResult.m_nAxis = TElAxisType.ntAncestor;
						}
						else if (sName == "ancestor-or-self")
						{
							tmpResult.m_nAxis = TElAxisType.ntAncestorOrSelf;
						}
						else if (sName == "attribute")
						{
							tmpResult.m_nAxis = TElAxisType.ntAttribute;
						}
						else if (sName == "child")
						{
							tmpResult.m_nAxis = TElAxisType.ntChild;
						}
						else if (sName == "descendant")
						{
							tmpResult.m_nAxis = TElAxisType.ntDescendant;
						}
						else if (sName == "descendant-or-self")
						{
							tmpResult.m_nAxis = TElAxisType.ntDescendantOrSelf;
						}
						else if (sName == "following")
						{
							tmpResult.m_nAxis = TElAxisType.ntFollowing;
						}
						else if (sName == "following-sibling")
						{
							tmpResult.m_nAxis = TElAxisType.ntFollowingSibling;
						}
						else if (sName == "namespace")
						{
							tmpResult.m_nAxis = TElAxisType.ntNamespace;
						}
						else if (sName == "parent")
						{
							tmpResult.m_nAxis = TElAxisType.ntParent;
						}
						else if (sName == "preceding")
						{
							tmpResult.m_nAxis = TElAxisType.ntPreceding;
						}
						else if (sName == "preceding-sibling")
						{
							tmpResult.m_nAxis = TElAxisType.ntPrecedingSibling;
						}
						else if (sName == "self")
						{
							tmpResult.m_nAxis = TElAxisType.ntSelf;
						}
						else
						{
							// An unrecognised axis name frees the node and returns null.
							object nodeRef = tmpResult;
							SBUtils.__Global.FreeAndNil(ref nodeRef);
							tmpResult = (TElStepNode) nodeRef;
							return tmpResult;
						}
					}
					else if (sQueryTmp[0] == '@')
					{
						tmpResult.m_nAxis = TElAxisType.ntAttribute;
						sQueryTmp = TElXPathNode.CutSpaceHead(__Global.XElCopy(sQueryTmp, 1, __Global.ElLength(sQueryTmp) - 1));
					}
					else
					{
						// With no explicit axis and no '@', the child axis is used, as in XPath.
						tmpResult.m_nAxis = TElAxisType.ntChild;
					}
					sTest = "";
					// Splits the node test from the predicate at the first '['. Example: "a [2]"
					// gives sTest "a" and sQueryTmp "[2]"; with no '[' the whole text is the test
					// and no predicate remains.
					for (i = 0; i < __Global.ElLength(sQueryTmp); i++)
					{
						if (sQueryTmp[i] == '[')
						{
							sTest = TElXPathNode.CutSpaceTail(__Global.XElCopy(sQueryTmp, 0, i));
							sQueryTmp = __Global.XElCopy(sQueryTmp, i, __Global.ElLength(sQueryTmp) - i);
							break;
						}
					}
					if (__Global.ElLength(sTest) == 0)
					{
						sTest = sQueryTmp;
						sQueryTmp = "";
					}
					// A bare "*" is a name test with no prefix; GetResList then keeps every node
					// of the axis's principal type.
					if (sTest == "*")
					{
						tmpResult.m_nNodeTestType = TElNodeTestType.ntNameTest;
						tmpResult.m_sNodeTestNamePrefix = "";
						tmpResult.m_sNodeTestNameLocalName = "*";
					}
					else
					{
						// GetNCName returns the leading name and passes the remainder back in
						// sRest. Leading spaces of the remainder are dropped, so a space before
						// '(' or ':' does not change the result.
						sNCName = TElXPathNode.GetNCName(sTest, ref sRest);
						sRest = TElXPathNode.CutSpaceHead(sRest);
						// No name at the start means the text cannot be a node test, so the step
						// fails.
						if (__Global.ElLength(sNCName) == 0)
						{
							TElXPathNode.DestroyNode(tmpResult);
							return null;
						}
						// Nothing after the name means a plain unprefixed name test such as "a".
						if (__Global.ElLength(sRest) == 0)
						{
							tmpResult.m_nNodeTestType = TElNodeTestType.ntNameTest;
							tmpResult.m_sNodeTestNamePrefix = "";
							tmpResult.m_sNodeTestNameLocalName = sNCName;
						}
						else if (sRest[0] == '(')
						{
							if (sRest[__Global.ElLength(sRest) - 1] == ')')
							{
								// Empty parentheses, or parentheses holding only spaces, make a
								// node-type test. Of the names followed by empty parentheses, only
								// comment, text, node and processing-instruction are accepted; any
								// other name fails the step.
								if (__Global.ElLength(sRest) == 2 || TElXPathNode.IsSpace(__Global.XElCopy(sRest, 1, __Global.ElLength(sRest) - 2)))
								{
									if (sNCName == "comment")
									{
										tmpResult.m_nNodeTestType = TElNodeTestType.ntComment;
										tmpResult.m_sNodeTestNamePrefix = "";
										tmpResult.m_sNodeTestNameLocalName = "";
									}
									else if (sNCName == "text")
									{
										tmpResult.m_nNodeTestType = TElNodeTestType.ntText;
										tmpResult.m_sNodeTestNamePrefix = "";
										tmpResult.m_sNodeTestNameLocalName = "";
									}
									else if (sNCName == "node")
									{
										tmpResult.m_nNodeTestType = TElNodeTestType.ntNodeType;
										tmpResult.m_sNodeTestNamePrefix = "";
										tmpResult.m_sNodeTestNameLocalName = "";
									}
									else if (sNCName == "processing-instruction")
									{
										tmpResult.m_nNodeTestType = TElNodeTestType.ntProcessingInstruction;
										tmpResult.m_sNodeTestNamePrefix = "";
										tmpResult.m_sNodeTestNameLocalName = "";
									}
									else
									{
										TElXPathNode.DestroyNode(tmpResult);
										return null;
									}
								}
								else if (sNCName == "processing-instruction")
								{
									sRest = __Global.XElCopy(sRest, 1, __Global.ElLength(sRest) - 1);
									if (TElXPathNode.GetLiteral(sRest, ref sRest, ref sLiteral) && __Global.ElLength(sLiteral) > 0 && sRest == ")")
									{
										tmpResult.m_nNodeTestType = TElNodeTestType.ntProcessingInstruction;
										tmpResult.m_sNodeTestNamePrefix = sLiteral;
										tmpResult.m_sNodeTestNameLocalName = "";
									}
									else
									{
										TElXPathNode.DestroyNode(tmpResult);
										return null;
									}
								}
								else
								{
									TElXPathNode.DestroyNode(tmpResult);
									return null;
								}
							}
						}
						else if (sRest[0] == ':')
						{
							// "p:*" keeps the prefix and matches any local name in that namespace.
							if (sRest == ":*")
							{
								tmpResult.m_nNodeTestType = TElNodeTestType.ntNameTest;
								tmpResult.m_sNodeTestNamePrefix = sNCName;
								tmpResult.m_sNodeTestNameLocalName = "*";
							}
							else
							{
								// For "p:name" the part after the colon must start with a name,
								// else the step fails.
								sLiteral = TElXPathNode.GetNCName(__Global.XElCopy(sRest, 1, __Global.ElLength(sRest) - 1), ref sRest);
								if (__Global.ElLength(sLiteral) > 0)
								{
									tmpResult.m_nNodeTestType = TElNodeTestType.ntNameTest;
									tmpResult.m_sNodeTestNamePrefix = sNCName;
									tmpResult.m_sNodeTestNameLocalName = sLiteral;
								}
								else
								{
									TElXPathNode.DestroyNode(tmpResult);
									return null;
								}
							}
						}
						else
						{
							TElXPathNode.DestroyNode(tmpResult);
							return null;
						}
					}
					// Whatever remains from the first '[' onward is parsed as the predicate; if it
					// fails to parse, the whole step fails.
					if (__Global.ElLength(sQueryTmp) > 0)
					{
						TElXPathNode predicateNode = TElPredicateNode.CreateNode(sQueryTmp, XPath);
						if (predicateNode == null)
						{
							TElXPathNode.DestroyNode(tmpResult);
							return null;
						}
						tmpResult.m_listChilds.Add(predicateNode);
					}
				}
			}
			finally
			{
				// Runs on every exit, including the early null returns, so the temporary strings
				// are always released.
				SBUtils.__Global.ReleaseString(ref sQueryTmp);
				SBUtils.__Global.ReleaseString(ref sName);
				SBUtils.__Global.ReleaseString(ref sRest);
				SBUtils.__Global.ReleaseString(ref sTest);
				SBUtils.__Global.ReleaseString(ref sNCName);
				SBUtils.__Global.ReleaseString(ref sLiteral);
			}
			return tmpResult;
		}
		
		/// <summary>
		/// For each context node in List, the axis helper fills ChildPredList, the node test
		/// filters it, and the predicate (if any) runs on that node's matches alone before they are
		/// appended to Res. Running the predicate per context node is why positions in "[1]" are
		/// counted within one node's axis rather than across the whole input. Nothing here removes
		/// duplicates. Returns null if the predicate returns null.
		/// </summary>
		public SBLists.ArrayList GetResList(SBLists.ArrayList List)
		{
			int i = 0;
			int j = 0;
			SBLists.ArrayList ChildPredList = null;
			SBLists.ArrayList r = null;
			SBLists.ArrayList Res = new SBLists.ArrayList();
			ChildPredList = new SBLists.ArrayList();
			try
			{
				int count = List.Count;
				for (i = 0; i < count; i++)
				{
					SBXMLCore.TElXMLDOMNode node = List[i] as SBXMLCore.TElXMLDOMNode;
					switch (m_nAxis)
					{
						case TElAxisType.ntAncestor: 
							axis_ancestor(node, ChildPredList); 
							break;
						
						case TElAxisType.ntAncestorOrSelf: 
							axis_ancestor_or_self(node, ChildPredList); 
							break;
						
						case TElAxisType.ntAttribute: 
							axis_attribute(node, ChildPredList); 
							break;
						
						case TElAxisType.ntChild: 
							axis_child(node, ChildPredList); 
							break;
						
						case TElAxisType.ntDescendant: 
							axis_descendant(node, ChildPredList); 
							break;
						
						case TElAxisType.ntDescendantOrSelf: 
							axis_descendant_or_self(node, ChildPredList); 
							break;
						
						case TElAxisType.ntFollowing: 
							axis_following(node, ChildPredList); 
							break;
						
						case TElAxisType.ntFollowingSibling: 
							axis_following_sibling(node, ChildPredList); 
							break;
						
						case TElAxisType.ntNamespace: 
							axis_namespace(node, ChildPredList); 
							break;
						
						case TElAxisType.ntParent: 
							axis_parent(node, ChildPredList); 
							break;
						
						case TElAxisType.ntPreceding: 
							axis_preceding(node, ChildPredList); 
							break;
						
						case TElAxisType.ntPrecedingSibling: 
							axis_preceding_sibling(node, ChildPredList); 
							break;
						
						case TElAxisType.ntSelf: 
							axis_self(node, ChildPredList); 
							break;
						
						default:
							// An axis code with no case stops processing and returns what Res
							// holds so far.
							return Res;
					}
					switch (m_nNodeTestType)
					{
						case TElNodeTestType.ntNodeType: 
							// node() keeps every node the axis produced.
							break;
						
						case TElNodeTestType.ntComment: 
							ProcessType(SBXMLCore.XMLNodeType.ntComment, ChildPredList); 
							break;
						
						case TElNodeTestType.ntText: 
							ProcessTextType(ChildPredList); 
							break;
						
						case TElNodeTestType.ntProcessingInstruction: 
							ProcessType(SBXMLCore.XMLNodeType.ntProcessingInstruction, ChildPredList); 
							break;
							
						case TElNodeTestType.ntNameTest: 
							// Filtering is skipped in this branch only for a bare "*"; that case
							// is handled by the else below.
							if (__Global.ElLength(m_sNodeTestNamePrefix) != 0 || m_sNodeTestNameLocalName != "*")
							{
								if (__Global.ElLength(m_sNodeTestNamePrefix) != 0)
								{
									if (m_sNodeTestNameLocalName == "*")
									{
										j = 0;
										// j advances only when the entry is kept, because RemoveAt
										// shifts the next entry into slot j; advancing after a
										// removal would skip it.
										while (j < ChildPredList.Count)
										{
											// For "p:*" a node is kept when its namespace URI
											// equals what the prefix resolves to at that node;
											// ProcessType then keeps only elements.
											if (((SBXMLCore.TElXMLDOMNode) ChildPredList[j]).NamespaceURI != m_XPath.FindNamespace(m_sNodeTestNamePrefix, ((SBXMLCore.TElXMLDOMNode) ChildPredList[j])))
											{
												ChildPredList.RemoveAt(j);
											}
											else
											{
												j++;
											}
										}
										ProcessType(SBXMLCore.XMLNodeType.ntElement, ChildPredList);
									}
									else
									{
										j = 0;
										while (j < ChildPredList.Count)
										{
											// For "p:name" both the resolved namespace URI and the
											// local name must match.
											if (((SBXMLCore.TElXMLDOMNode) ChildPredList[j]).NamespaceURI != m_XPath.FindNamespace(m_sNodeTestNamePrefix, ((SBXMLCore.TElXMLDOMNode) ChildPredList[j])) || ((SBXMLCore.TElXMLDOMNode) ChildPredList[j]).LocalName != m_sNodeTestNameLocalName)
											{
												ChildPredList.RemoveAt(j);
											}
											else
											{
												j++;
											}
										}
									}
								}
								else
								{
									j = 0;
									while (j < ChildPredList.Count)
									{
										// An unprefixed name is compared against the namespace
										// FindNamespace("") returns, together with the local name.
										if (((SBXMLCore.TElXMLDOMNode) ChildPredList[j]).NamespaceURI != m_XPath.FindNamespace("") || ((SBXMLCore.TElXMLDOMNode) ChildPredList[j]).LocalName != m_sNodeTestNameLocalName)
										{
											ChildPredList.RemoveAt(j);
										}
										else
										{
											j++;
										}
									}
								}
							}
							else
							{
								if (m_sNodeTestNameLocalName == "*")
								{
									// For a bare "*", only elements are kept, except on the
									// attribute and namespace axes, whose principal node type is
									// not element.
									if (m_nAxis != TElAxisType.ntAttribute && m_nAxis != TElAxisType.ntNamespace)
									{
										ProcessType(SBXMLCore.XMLNodeType.ntElement, ChildPredList);
									}
								}
							}
							break;
					}
					if (ChildPredList.Count > 0)
					{
						if (m_listChilds.Count > 0)
						{
							// The working list is cleared right after the predicate runs, so the
							// next context node starts from an empty list.
							r = ((TElPredicateNode) m_listChilds[0]).GetResList(ChildPredList);
							ChildPredList.Clear();
							if (r == null)
							{
								// A null predicate result frees Res and makes the whole call
								// return null, so callers must handle null.
								object resRef = Res;
								SBUtils.__Global.FreeAndNil(ref resRef);
								Res = (SBLists.ArrayList) resRef;
								return Res;
							}
							for (j = 0; j < r.Count; j++)
							{
								Res.Add(r[j]);
							}
							object predResRef = r;
							SBUtils.__Global.FreeAndNil(ref predResRef);
							r = (SBLists.ArrayList) predResRef;
						}
						else
						{
							// Without a predicate the filtered nodes are copied straight into Res
							// and the working list is cleared for the next context node.
							for (j = 0; j < ChildPredList.Count; j++)
							{
								Res.Add(ChildPredList[j]);
							}
							ChildPredList.Clear();
						}
					}
				}
			}
			finally
			{
				// Only the working list is freed here; Res is returned and belongs to the caller.
				object childListRef = ChildPredList;
				SBUtils.__Global.FreeAndNil(ref childListRef);
				ChildPredList = (SBLists.ArrayList) childListRef;
			}
			return Res;
		}
	}

	/// <summary>
	/// Parses a primary expression by trying its alternatives in order and keeping the first
	/// non-null result.
	/// </summary>
	public class TElPrimaryExprNode : TElXPathNode
	{
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{			
			TElXPathNode tmpResult = null;
			// Checked after trimming, so a query of only spaces is empty too.
			sQuery = TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(sQuery));
			if (__Global.ElLength(sQuery) == 0)
			{
				return tmpResult;
			}
			// A variable reference is tried first; only if that fails are the other forms
			// considered.
			tmpResult = TElVariableReferenceNode.CreateNode(sQuery, XPath);
			if (tmpResult == null)
			{
				// Text wrapped in parentheses is treated as a nested expression: the outer pair is
				// removed and the inside is trimmed and parsed as an OrExpr. Example: "( 1 )" is
				// parsed as "1".
				if (sQuery[0] == '(' && sQuery[__Global.ElLength(sQuery) - 1] == ')')
				{
					tmpResult = TElOrExprNode.CreateNode(TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 2))), XPath);
					if (tmpResult == null)
					{
						return tmpResult;
					}
				}
				else
				{
					// Otherwise a literal, then a number, then a function call is tried; if all
					// three fail, the result is null.
					tmpResult = TElLiteralNode.CreateNode(sQuery, XPath);
					if (tmpResult == null)
					{
						tmpResult = TElNumberNode.CreateNode(sQuery, XPath);
						if (tmpResult == null)
						{
							tmpResult = TElFunctionCallNode.CreateNode(sQuery, XPath);
						}
					}
				}
			}
			return tmpResult;
		}
		
		public TElPrimaryExprNode(TElXPath XPath) : base(XPath)
		{
		}
	}

	/// <summary>
	/// ntStep is the node-type code the TElStepNode constructor assigns.
	/// </summary>
	static class TXPathNodeType
	{
		public static short Value;
		public const short ntStep = 7;
	}

	/// <summary>
	/// Axis codes stored in TElStepNode.m_nAxis and used as the cases in GetResList.
	/// </summary>
	static class TElAxisType
	{
		public static short Value;
		public const short ntAncestor = 1;
		public const short ntAncestorOrSelf = 2;
		public const short ntAttribute = 3;
		public const short ntChild = 4;
		public const short ntDescendant = 5;
		public const short ntDescendantOrSelf = 6;
		public const short ntFollowing = 7;
		public const short ntFollowingSibling = 8;
		public const short ntNamespace = 9;
		public const short ntParent = 10;
		public const short ntPreceding = 11;
		public const short ntPrecedingSibling = 12;
		public const short ntSelf = 13;
	}

	/// <summary>
	/// Node-test codes stored in TElStepNode.m_nNodeTestType.
	/// </summary>
	static class TElNodeTestType
	{
		public static short Value;
		public const short ntNameTest = 1;
		public const short ntComment = 2;
		public const short ntText = 3;
		public const short ntProcessingInstruction = 4;
		public const short ntNodeType = 5;
	}

	static class TElEqualityExprType
	{
		public static short Value;
	}

	static class TElRelationalExprType
	{
		public static short Value;
	}

	static class TElAdditiveExprType
	{
		public static short Value;
	}

	static class TElMultiplicativeExprType
	{
		public static short Value;
	}
}
