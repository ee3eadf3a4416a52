/*
 * Parses a filter expression, meaning a primary expression optionally followed by bracketed
 * predicates, and evaluates it against a list of context nodes. CreateNode scans the query while
 * skipping quoted text and tracking parenthesis and bracket depth. It splits the query into a
 * primary-expression string, a predicate string and an unparsed tail that starts at the first
 * top-level '/'. The primary part becomes a child built by TElPrimaryExprNode and the predicate
 * part a child built by TElPredicateNode. GetResList later runs the first child once per context
 * node and passes each non-empty result through the second child.
 */
using System;
using System.Collections.Generic;
using SBXMLDefs;
using SBXMLCore;
using SBUtils;
using SBXMLUtils;
using SBLists;

namespace SBXMLPath
{
    /// <summary>
    /// Defines filter expressions.
    /// </summary>
    public class TElFilterExprNode : TElXPathNode
    {
        /// <summary>
        /// Type code 4 falls in the 2–6 range that TElPredicateNode.GetResList treats as node-set
        /// producers, so a filter node nested in a predicate is evaluated through that branch.
        /// </summary>
        public TElFilterExprNode(TElXPath XPath):base(XPath)
        {
	        m_iNodeType = 4;
        }
        /// <summary>
        /// Creates a node on the XPath expression.
        /// </summary>
        public static TElXPathNode CreateNode(String sQuery, ref String sQueryTail, TElXPath XPath)
        {
	        int iIndex, iSquote, iDquote, iBrackets, iLevel;
            bool bPathFound = false;
            string sPrimaryExpr = null;
            string sPredicate = null;
            TElXPathNode lpNode;
            TElXPathNode Result;

            try
            {
                // Each open quote is tracked by its start index, with -1 meaning none, so
                // brackets, parentheses and slashes inside string literals are ignored.
                iSquote = -1; // single quote
                iDquote = -1; // double quote
                iBrackets = 0; // Parentheses depth
                iLevel = 0; // Square brackets depth
                for (iIndex = 0; iIndex <= __Global.ElLength(sQuery) - 1; iIndex++)
                {
                    if (iSquote != -1) // single quotes
                    {
                        if (sQuery[iIndex] == '\'')
                        {
                            iSquote = -1;
                        }
                    }

                    else // single quotes
                    {
                        if (iDquote != -1) // double quotes
                        {
                            if (sQuery[iIndex] == '"')
                            {
                                iDquote = -1;
                            }
                        }
                        else // double quotes
                        {
                            switch (sQuery[iIndex])
                            {
                                case '\'':
                                    iSquote = iIndex;
                                    break;
                                case '"':
                                    iDquote = iIndex;
                                    break;
                                case '(':
                                    iBrackets++;
                                    break;
                                case ')':
                                    iBrackets--;
                                    break;
                                case ']':
                                    iLevel--;
                                    break;
                                case '[':
                                    iLevel++;
                                    // Only the first top-level '[' is recorded; the text before
                                    // it, right-trimmed, is the primary expression, and every
                                    // later bracket belongs to the predicate string.
                                    if ((iBrackets == 0) && (iLevel == 1) && object.ReferenceEquals(sPrimaryExpr, null)) // iLevel = 1, since predicates are not allowed within PrimaryExpr, while FilterExpr allows them.
                                    {
                                        sPrimaryExpr = CutSpaceTail(__Global.XElCopy(sQuery, 0, iIndex - (0)));
                                    }
                                    break;
                                case '/':
                                    // A '/' outside all brackets ends the filter expression; the
                                    // loop breaks with iIndex on that slash, so the slash becomes
                                    // the first character of the tail.
                                    if ((iBrackets == 0) && (iLevel == 0))
                                    {
                                        bPathFound = true;
                                    }
                                    break;
                            }
                            if (bPathFound)
                            {
                                break;
                            }
                        }
                    }
                }
		
		        // If the scan ran to the end, iIndex equals the query length and the tail is
		        // empty; unbalanced parentheses or brackets make the whole parse fail with an
		        // empty tail.
		        if ((iBrackets == 0) && (iLevel == 0)) // Remaining string is LocationPath
		        {
			        sQueryTail = __Global.XElCopy(sQuery, iIndex, __Global.ElLength(sQuery) - (iIndex - (0)));
			        if (__Global.ElLength(sPrimaryExpr) == 0)
			        {
				        sPrimaryExpr = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, 0, iIndex - (0))));
			        }
			        else
			        {
				        // For "$x[1]/a" the '[' sits at 2, so the primary is "$x", the loop stops
				        // at the '/' at 5, the tail is "/a", and this copies 3 characters from
				        // index 2, giving "[1]".
				        sPredicate = CutSpaceHead(CutSpaceTail(__Global.XElCopy(sQuery, sPrimaryExpr.Length + 0, iIndex - (sPrimaryExpr.Length))));
			        }
		        }
		        else
		        {
			        Result = null;
			        sQueryTail = "";
			        return Result;
		        }

                lpNode = TElPrimaryExprNode.CreateNode(sPrimaryExpr, XPath);
                if (lpNode == null)
                {
                    Result = null;
                    sQueryTail = "";
                    return Result;
                }
                // Without a predicate no wrapper is built and the primary node is returned
                // directly, so a filter node always holds exactly two children: primary, then
                // predicate.
                if ((object.ReferenceEquals(sPredicate, null) || (sPredicate.Length == 0)))
                {
                    Result = lpNode;
                    return Result;
                }

                Result = new TElFilterExprNode(XPath);
                Result.m_listChilds.Add(lpNode);
                if (sPredicate.Length > 0)
                {
                    lpNode = TElPredicateNode.CreateNode(sPredicate, XPath);
                    if (lpNode == null)
                    {
                        DestroyNode(Result);
                        Result = null;
                        return Result;
                    }
                    Result.m_listChilds.Add(lpNode);
                }
            }
            finally
            {
                // Runs on every exit, including the early returns above.
                SBUtils.__Global.ReleaseString(ref sPrimaryExpr);
                SBUtils.__Global.ReleaseString(ref sPredicate);
            }
            return Result;
        }
        /// <summary>
        /// Calculates result set of the node on the child node set.
        /// </summary>
        public ArrayList GetResList(ArrayList List)
        {
            int i, j1;
            ArrayList ll;
            ArrayList Res = new ArrayList();
            ArrayList list = null;
            ArrayList list2 = null;
            object jt1;

            // Each context node is evaluated separately, so predicate positions count within that
            // node's own result. Two nodes that each yield three items, filtered by [1], give two
            // items in total.
            for (i = 0; i <= List.Count - 1; i++)
            {
                ll = new SBLists.ArrayList();
                try
                {
                    ll.Add(List[i]);
                    // The primary expression sees a one-element context list holding only the
                    // current node.
                    list = (m_listChilds[0] as TElXPathNode).GetResultList(ll);
                }
                finally
                {
                    // FreeAndNil takes an object by reference, so each typed list is copied into
                    // jt1, released, and cast back to keep the typed variable in step.
                    jt1 = ll;
                    SBUtils.__Global.FreeAndNil(ref jt1);
                    ll = (ArrayList)jt1;
                }
                // A null from the primary child aborts the whole evaluation, and the released Res
                // reference is what the caller gets back.
                if (list == null)
                {
                    jt1 = Res;
                    SBUtils.__Global.FreeAndNil(ref jt1);
                    Res = (ArrayList)jt1;
                    return Res;
                }
                try
                {
                    if (list.Count > 0)
                    {
                        // Index 1 is the predicate child that CreateNode always adds whenever it
                        // builds a filter node. The predicate receives the whole per-node result
                        // so that positional tests apply to it.
                        list2 = (m_listChilds[1] as TElXPathNode).GetResultList(list);
                        if (list2 == null)
                        {
                            jt1 = Res;
                            SBUtils.__Global.FreeAndNil(ref jt1);
                            Res = (ArrayList)jt1;
                            break;
                        }
                        try
                        {
                            for (j1 = 0; j1 <= (list2.Count - 1); j1++)
                            {
                                Res.Add(list2[j1]);
                            }
                        }
                        finally
                        {
                            jt1 = list2;
                            SBUtils.__Global.FreeAndNil(ref jt1);
                            list2 = (ArrayList)jt1;
                        }
                    }
                    else
                    {
                        // Reached only when list is empty, so nothing is added and an empty
                        // primary result simply contributes no nodes.
                        for (j1 = 0; j1 <= (list.Count - 1); j1++)
                        {
                            Res.Add(list[j1]);
                        }
                    }
                }
                finally
                {
                    jt1 = list;
                    SBUtils.__Global.FreeAndNil(ref jt1);
                    list = (ArrayList)jt1;
                }
            }
            return Res;
        }

    }//class
}//namespace
