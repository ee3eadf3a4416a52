/*
 * Parses and evaluates an XPath path expression. It is either a plain location path, or a filter
 * expression optionally followed by '/' and a relative location path. CreateNode tries the
 * location path first and falls back to the filter expression, which reports the unparsed text
 * after it through sArgs. Evaluation runs the filter separately for each context node and applies
 * the trailing path to that node's filtered result. The results are added to one list in context
 * order, with no sorting or duplicate removal.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBArrayUtils;
using SBSystem;
using SBB64;
using SBBaseClasses;
using SBTypes;
using SBLists;
using SBXMLDefs;
using SBXMLCore;
using static SBUtils.__Global;
using static SBXMLDefs.__Global;

namespace SBXMLPath
{
public class TElPathExprNode	: TElXPathNode
{
	
	public TElPathExprNode(TElXPath XPath) : base(XPath)
	{
		m_iNodeType = TXPATH_NODE_TYPE.xnt_PathExpr;
	}
	
	public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
	{
		String sArgs = null;
		TElXPathNode Result = null;
		TElXPathNode node1 = TElLocationPathNode.CreateNode(sQuery,XPath);
		TElXPathNode node2;
		// A location path parse takes priority; the filter form is tried only when that fails.
		if (node1 == null)
		{
			sArgs = EmptyXMLString;

			node2 = TElFilterExprNode.CreateNode(sQuery,ref sArgs,XPath);
			if (node2 == null)
			{
				// node1 is null here, so both parses failed and null is returned.
				Result = node1;
				return Result;
			}
			
			// Nothing left after the filter means the filter alone is the expression.
			if (__Global.ElLength(sArgs) == 0)
				Result = node2;
			else if (sArgs[0] == '/')
			{
				// After "//" both slashes are replaced by a descendant-or-self step; after a single
				// slash the rest parses as a relative path.
				if ((__Global.ElLength(sArgs) > 1) && (sArgs[1] == '/'))
					sArgs = "descendant-or-self::node()/" + __Global.XElCopy(sArgs,2,__Global.ElLength(sArgs) - 2);
				else
                    sArgs = __Global.XElCopy(sArgs,1,__Global.ElLength(sArgs) - 1);

				Result = new TElPathExprNode(XPath);
				((Result) as TElXPathNode).m_listChilds.Add(node2);
				node2 = TElRelativeLocationPathNode.CreateNode(sArgs,XPath);
				if (node2 == null)
				{
					TElXPathNode.DestroyNode(Result);
					Result = null;
				}
				else
					((Result) as TElXPathNode).m_listChilds.Add(node2);
			}
			else 
                Result = null;
		}
		else
			Result = node1;

		ReleaseString(ref sArgs);

		return Result;
	}
	
	public ArrayList GetResList(ArrayList List)
	{
		int i;
		int j;

		ArrayList ResSet;
		ArrayList workResSet;
		ArrayList tmpSet;
		ArrayList pSet;
		object tmpObj;
		int workIndex;

		ResSet = new ArrayList();

		workIndex = List.Count - 1;
		for (int _workIndex = 0; _workIndex <= workIndex; _workIndex++)
		{
			workResSet = new ArrayList();
			try 
			{
				
				// A one-element list so the filter is evaluated against each context node alone.
				workResSet.Add(List[_workIndex]);
				
				tmpSet = ((m_listChilds[0]) as TElXPathNode).GetResultList(workResSet);
			}
			finally 
			{
				tmpObj = workResSet;
				FreeAndNil(ref tmpObj);
				workResSet = (ArrayList)tmpObj;
			}
			
			// A null from the filter makes the whole result null and discards what was gathered so
			// far.
			if (tmpSet == null)
			{
				tmpObj = ResSet;
				FreeAndNil(ref tmpObj);
				ResSet = (ArrayList)tmpObj;
				return ResSet;
			}
			
			try 
			{
				// The trailing path is applied only when the filter selected something.
				if (tmpSet.Count > 0)
				{
					pSet = (m_listChilds[1] as TElXPathNode).GetResultList(tmpSet);
					if (pSet == null)
					{
						tmpObj = ResSet;
						FreeAndNil(ref tmpObj);
						ResSet = (ArrayList)tmpObj;
						return ResSet;
					}
					
					try 
					{
						j = pSet.Count - 1;
						for (int _j = 0; _j <= j; _j++)
						{
							ResSet.Add(pSet[_j]);
						}
					}
					finally 
					{
						tmpObj = pSet;
						FreeAndNil(ref tmpObj);
						pSet = (ArrayList)tmpObj;
					}
				}
				else 
				{
					// This branch adds the items of an empty set, so a context node with no filter
					// result contributes nothing.
					j = tmpSet.Count - 1;
					for (int _j = 0; _j <= j; _j++)
					{
						ResSet.Add(tmpSet[_j]);
					}
				}

			}
			finally 
			{
				tmpObj = tmpSet;
				FreeAndNil(ref tmpObj);
				tmpSet = (ArrayList)tmpObj;
			}
		}
		
		return ResSet;
	}
}
}
