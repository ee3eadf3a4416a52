/*
 * Parses a chain of one or more bracketed predicates and filters a node list through them in
 * order. CreateNode splits the query at each top-level closing bracket, outside quotes. It parses
 * each inner expression with TElOrExprNode and stores the results as children in the order they
 * appear. GetResList applies the children one after another, each to the survivors of the previous
 * one. It picks a test by the child's type code: non-empty node set, true boolean, number equal to
 * the 1-based position, or string equal to the node's value. Intermediate lists are released as
 * soon as the next stage has consumed them.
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
    /// Defines XPath predicates.
    /// </summary>
    public class TElPredicateNode : TElXPathNode
    {
        public TElPredicateNode(TElXPath XPath):base(XPath)
        {
	        // Type code 8 identifies predicate nodes; it is not among the codes that GetResList
	        // below dispatches on.
	        m_iNodeType = 8;
        }
        /// <summary>
        /// Creates a node on the XPath expression.
        /// </summary>
        public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
        {
	        int iSquote = -1; // single quote
	        int iDquote = -1; // double quote
	        int iLevel = 0 ; // brackets depth
	        int iStart = 0;
	        int j;
	        string s = null ;
	        TElXPathNode lpNode;
            TElXPathNode Result = null;

            // The query must start with '[' and have at least two characters, or no node is built.
            if (!((__Global.ElLength(sQuery) >= 2) && (sQuery[0] == '[')))
            {
                return Result;
            }
            for (j = 0; j <= (__Global.ElLength(sQuery) - 1); j++)
            {
                if (iSquote != -1) // single quotes
                {
                    if (sQuery[j] == '\'')
                    {
                        iSquote = -1;
                    }
                }
                else // single quotes
                {
                    if (iDquote != -1) // double quotes
                    {
                        if (sQuery[j] == '"')
                        {
                            iDquote = -1;
                        }
                    }
                    else // double quotes
                    {
                        switch (sQuery[j])
                        {
                            case '\'':
                                iSquote = j;
                                break;
                            case '"':
                                iDquote = j;
                                break;
                            case '[':
                                iLevel++;
                                break;
                            case ']':
                                iLevel--;
                                // Depth returning to 0 closes one top-level predicate. For
                                // "[1][@a]", j=2 yields "1" and sets iStart to 3, and j=6 yields
                                // "@a" and sets iStart to 7, which equals the length.
                                if (iLevel == 0)
                                {
                                    s = CutSpaceTail(CutSpaceHead(__Global.XElCopy(sQuery, iStart + 1, (j - (1 + (iStart))))));
                                    lpNode = TElOrExprNode.CreateNode(s, XPath);
                                    if (lpNode == null)
                                    {
                                        DestroyNode(Result);
                                        Result = null;
                                        return Result;
                                    }
                                    // The predicate node is created only after the first inner
                                    // expression parses, so a returned node always has at least
                                    // one child.
                                    if (Result == null)
                                    {
                                        Result = new TElPredicateNode(XPath);
                                    }
                                    Result.m_listChilds.Add(lpNode);
                                    iStart = j + 1;
                                }
                                break;
                        }
                    }
                }
            }
            // Any text after the last top-level ']', or an unclosed bracket, leaves iStart short
            // of the length and discards everything built so far.
            if (iStart != (__Global.ElLength(sQuery) + 0))
            {
                DestroyNode(Result);
                Result = null;
            }
            SBUtils.__Global.ReleaseString(ref s);
            return Result;
        }
        /// <summary>
        /// Calculates result set of the node on the child node set.
        /// </summary>
        public ArrayList GetResList(ArrayList List)
        {
	        int i, a;
	        ArrayList Res= List;
	        TElNumber number = null;
	        TElBoolean boolean = null;
	        ArrayList list = null;
	        ArrayList l = null;
	        ArrayList ll = null; 
	        TElString es = null;
	        int iExprType = 0 ;
	        object jt1;

            // Each child filters the output of the previous one, so positions are renumbered. In
            // "[@a][2]", the 2 counts among nodes that passed [@a], not in the original list.
            for (i = 0; i <= (m_listChilds.Count - 1); i++)
            {
                l = Res;
                Res = new ArrayList();
                for (a = 0; a <= l.Count - 1; a++)
                {
                    // The child's type code selects how its value becomes a keep-or-drop decision
                    // for node l[a].
                    switch ((m_listChilds[i] as TElXPathNode).m_iNodeType)
                    {
                        case 17:
                        case 20:
                            if ((m_listChilds[i] as TElXPathNode).m_iNodeType == 20)
                            {
                                (m_listChilds[i] as TElFunctionCallNode).GetResult((SBXMLCore.TElXMLDOMNode)l[a], l, ref iExprType, ref list, ref boolean, ref number, ref es);
                            }
                            else
                            {
                                (m_listChilds[i] as TElVariableReferenceNode).GetResult((SBXMLCore.TElXMLDOMNode)l[a], l, ref iExprType, ref list, ref boolean, ref number, ref es);
                            }
                            // iExprType reports which output slot was filled: 0 for the node list,
                            // 1 for boolean, 2 for number, 3 for string. Each filled slot is
                            // released after use so the next node starts clean.
                            if (iExprType == 0)
                            {
                                if ((list != null) && (list.Count > 0))
                                {
                                    Res.Add(l[a]);
                                }
                                if (list != null)
                                {
                                    jt1 = list;
                                    SBUtils.__Global.FreeAndNil(ref jt1);
                                    list = (ArrayList)jt1;
                                }
                            }
                            else if (iExprType == 1)
                            {
                                if ((boolean != null) && (!(boolean.IsNaN()) && boolean.GetValue()))
                                {
                                    Res.Add(l[a]);
                                }
                                jt1 = boolean;
                                SBUtils.__Global.FreeAndNil(ref jt1);
                                boolean = (TElBoolean)jt1;
                            }
                            else if (iExprType == 2)
                            {
                                // A number acts as a 1-based position and keeps the node only
                                // where it equals a+1. With three nodes and value 2, only a=1
                                // passes; a value of 0 or 4 keeps nothing.
                                if ((number != null) && ((number.m_bIsNaN == false) && number.IsInteger() && (l.Count > (number.GetInteger() - 1))) && !((number.GetInteger() - 1) < 0) && !(a != (number.GetInteger() - 1)))
                                {
                                    Res.Add(l[number.GetInteger() - 1]);
                                }
                                jt1 = number;
                                SBUtils.__Global.FreeAndNil(ref jt1);
                                number = (TElNumber)jt1;
                            }
                            else if (iExprType == 3)
                            {
                                // A string result keeps the node only when its text value matches
                                // exactly.
                                if ((!(es.IsNaN()) && (__Global.XGetNodeValue((l[a] as SBXMLCore.TElXMLDOMNode)) == es.GetValue())))
                                {
                                    Res.Add(l[a]);
                                }
                                jt1 = es;
                                SBUtils.__Global.FreeAndNil(ref jt1);
                                es = (TElString)jt1;
                            }
                            break;
                        case 13:
                        case 14:
                        case 15:
                        case 19:
                            // These child types yield a number and are applied positionally, using
                            // the same rule as the number case above.
                            number = (m_listChilds[i] as TElXPathNode).GetResultNumber((l[a] as SBXMLCore.TElXMLDOMNode), l);
                            if ((number != null) && ((number.m_bIsNaN == false) && number.IsInteger() && (l.Count > (number.GetInteger() - 1))) && !((number.GetInteger() - 1) < 0) && !(a != (number.GetInteger() - 1)))
                            {
                                Res.Add(l[number.GetInteger() - 1]);
                            }
                            jt1 = number;
                            SBUtils.__Global.FreeAndNil(ref jt1);
                            number = (TElNumber)jt1;
                            break;
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                            // These child types yield a boolean; the node is kept only for a
                            // non-NaN true value.
                            boolean = (m_listChilds[i] as TElXPathNode).GetResultBoolean((l[a] as SBXMLCore.TElXMLDOMNode), l);
                            if ((boolean != null) && (!(boolean.IsNaN()) && (boolean.GetValue() == true)))
                            {
                                Res.Add(l[a]);
                            }
                            jt1 = boolean;
                            SBUtils.__Global.FreeAndNil(ref jt1);
                            boolean = (TElBoolean)jt1;
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            {
                                // Node-set children are evaluated with the current node as the
                                // only context. The node survives if that evaluation returns
                                // anything, which makes them existence tests.
                                ll = new SBLists.ArrayList();
                                ll.Add(l[a]);
                                list = (m_listChilds[i] as TElXPathNode).GetResultList(ll);
                                if ((list != null) && (list.Count > 0))
                                {
                                    Res.Add(l[a]);
                                }
                                jt1 = list;
                                SBUtils.__Global.FreeAndNil(ref jt1);
                                list = (ArrayList)jt1;
                                jt1 = ll;
                                SBUtils.__Global.FreeAndNil(ref jt1);
                                ll = (ArrayList)jt1;
                            }
                            break;
                        case 18:
                            // A literal child keeps nodes whose text value equals it, without
                            // evaluating anything.
                            if (__Global.XGetNodeValue((l[a] as SBXMLCore.TElXMLDOMNode)) == (m_listChilds[i] as TElLiteralNode).sLiteral)
                            {
                                Res.Add(l[a]);
                            }
                            break;
                        default: //unexpected
                            throw new EElXMLPathError(725082, "Invalid node type");
                    }
                }
                // The caller's List is never released here; only intermediate lists created by
                // earlier stages are.
                if (!Object.ReferenceEquals(l, List))
                {
                    jt1 = l;
                    SBUtils.__Global.FreeAndNil(ref jt1);
                    l = (ArrayList)jt1;
                }
            }
            // Since CreateNode guarantees at least one child, the result is a new list separate
            // from List.
            return Res;
        }
    }//class
}//namespace
