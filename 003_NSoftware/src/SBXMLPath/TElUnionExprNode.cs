/*
 * Parses and evaluates XPath union expressions, written as path expressions separated by '|'.
 * CreateNode splits the trimmed query only at bars outside quotes, parentheses and brackets, and
 * parses each part with TElPathExprNode.CreateNode. A query without a top-level bar returns that
 * single path expression directly, not wrapped in a union node. GetResList evaluates every part
 * against the same context, then merges, sorts and deduplicates the results.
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

namespace SBXMLPath
{
	public class TElUnionExprNode 	: TElXPathNode
{
	
	public TElUnionExprNode(TElXPath XPath) : base(XPath)
	{
		m_iNodeType = TXPATH_NODE_TYPE.xnt_UnionExpr;
	}
	
	public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
	{
		int i;
		int iFuncLevel;
		int iExprLevel;
		int iStart;

		int iStrStart;
		int iStrStart2;

		TElXPathNode tmpNode = default(TElXPathNode);
		TElXPathNode Result = null;

		iStrStart = -1;
		iStrStart2 = -1;

		iExprLevel = 0;
		iFuncLevel = 0;

		iStart = 0;

		sQuery = TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(sQuery));

		for (i = 0; i <= __Global.ElLength(sQuery) - 1; ++i)
		{
			// While a single- or double-quoted string is open, only its closing quote is examined,
			// so a '|' inside a literal never splits.
			if (iStrStart != -1)
			{
				if (sQuery[i] == '\'' )
				{
				
					// end of str
					iStrStart = -1;
				}
			}
			else 
                if (iStrStart2 != -1)
			{
				if (sQuery[i] == '\"' )
				{
				
					// end of str
					iStrStart2 = -1;
				}
			}
			else 
                
				switch (sQuery[i])
				{
					case '\'' :
						iStrStart = i;
						break;
					case '\"' :
						iStrStart2 = i;
						break;
					case '(' :
						++iFuncLevel;
						break;
					case ')' :
						--iFuncLevel;
						break;
					case '[' :
						++iExprLevel;
						break;
					case ']' :
						--iExprLevel;
						break;
					
					case '|' :
						if (i == __Global.ElLength(sQuery))
						{
							Result = null;
							return Result;
						}
						
						// Only top-level bars split: in "a[b|c]|d" the first bar is inside
						// brackets and the parts are "a[b|c]" and "d".
						if (iFuncLevel == 0 && iExprLevel == 0)
						{
							tmpNode = TElPathExprNode.CreateNode(TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery,iStart,i-iStart))),XPath);
							
							if (tmpNode != null)
							{
								// The union node is created lazily at the first split, which is
								// why a single operand is returned unwrapped.
								if (Result == null)
									Result = new TElUnionExprNode(XPath);
									
								Result.m_listChilds.Add(tmpNode);
								iStart = i + 1;
							}
							else
							{
								// If any part fails to parse, the nodes built so far are destroyed
								// and the whole union fails.
								TElXPathNode.DestroyNode(Result);
								Result = null;
								return Result;
							}
						}
						break;
				}
		}
		
		// An empty final part, as in "a|" or an empty query, fails the parse.
		if (__Global.ElLength(TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery,iStart,__Global.ElLength(sQuery)-(iStart-0))))) == 0)
		{
			TElXPathNode.DestroyNode(Result);
			Result = null;
			return Result;
		}
		
		tmpNode = TElPathExprNode.CreateNode(TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery,iStart,__Global.ElLength(sQuery)-(iStart-0)))),XPath);
		
		if (Result != null)
		{
			if (tmpNode != null)
				Result.m_listChilds.Add(tmpNode);
			else
			{
				TElXPathNode.DestroyNode(Result);
				Result = null;
			}
		}
		else
			Result = tmpNode;
		
		return Result;
	}
	
	public ArrayList GetResList(ArrayList List)
	{
		int i;
		int j;
		
		ArrayList ResSet;
		ArrayList tmpSet;
		object tmpNode;

		TNodesSortFunc SortFunc = default(TNodesSortFunc);

		ResSet = new ArrayList();
		i = m_listChilds.Count -1;
		for (int _i = 0; _i <= i; _i++)
		{
			// Each part sees the same context list; a null from any part discards everything and
			// returns null.
			tmpSet = ((m_listChilds[_i]) as TElXPathNode).GetResultList(List);
			
			if (tmpSet == null)
			{
				tmpNode = ResSet;
				FreeAndNil(ref tmpNode);
				ResSet = (ArrayList)tmpNode;
				return ResSet;
			}
			
			try 
			{
				j = tmpSet.Count -1;
				for (int _j = 0; _j <= j; _j++)
				{
					ResSet.Add(tmpSet[_j]);
				}
			} 
			finally 
			{
				tmpNode = tmpSet;
				FreeAndNil(ref tmpNode);
				tmpSet = (ArrayList)tmpNode;
			}
		}
		SortFunc = new TNodesSortFunc();
		// Sorting into document order puts equal references next to each other for the pass below.
		ResSet.Sort(SortFunc);
		tmpNode = null;
		i = 0;
		// Adjacent duplicates are removed by reference: [x, y] and [y, z] merge to [x, y, y, z],
		// which becomes [x, y, z].
		while (i < ResSet.Count)
		{
			if (ResSet[i] == tmpNode)
				ResSet.RemoveAt(i);
			else 
			{
				tmpNode = ResSet[i];
				++i;
			}
		}
		
		return ResSet;
	}
}
}
