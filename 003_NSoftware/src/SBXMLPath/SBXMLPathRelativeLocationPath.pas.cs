/*
 * Parses and evaluates a relative XPath location path, meaning steps joined by '/'. CreateNode
 * scans the query and splits it only at slashes that sit outside quotes, parentheses and brackets.
 * Each piece is parsed by TElStepNode.CreateNode into a child, and a piece that fails to parse
 * discards the whole node. GetResList feeds the context list through the steps in order, with each
 * step's output becoming the next step's input.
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
public class TElRelativeLocationPathNode	: TElXPathNode
{
	
	public TElRelativeLocationPathNode(TElXPath XPath) : base(XPath)
	{
		m_iNodeType = TXPATH_NODE_TYPE.xnt_RelativeLocationPath;
	}
	
	public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
	{
		TElXPathNode TmpNode;
		
		// Despite its name, Result holds the start index of an open single-quoted string, or -1
		// when none is open; brClose does the same for double quotes.
		int Result;
		int brClose;
		int StartPos;
		int LevelSqare;
		int LevelRound;
		
		String sTmpQuery;
		int i;
		TElXPathNode Result_2;
		object tmpObj;
		
		Result = -1;
		brClose = -1;
		LevelSqare = 0;
		LevelRound = 0;
		StartPos = 0;
		
		sQuery = TElXPathNode.CutSpaceTail(sQuery);
		
		Result_2 = new TElRelativeLocationPathNode(XPath);
		
		i = 0;
		for (; i <= __Global.ElLength(sQuery) - 1; ++i)
			if (Result != -1)
			{
				// Inside a string only its closing quote matters, so slashes and brackets there do
				// not split or nest.
				if (sQuery[i] == '\''	 )
				{
					// end of str
					Result = -1;
				}
			}
			else 
                if (brClose != -1)
			{
				if (sQuery[i] == '\"' )
				{
					// end of str
					brClose = -1;
				}
			}
			else 
                
				switch (sQuery[i])
				{
					case '\''	 :
						Result = i;
						break;
					case '\"' :
						brClose = i;
						break;
					case '(' :
						++LevelRound;
						break;
					case ')' :
						--LevelRound;
						break;
					case '/' :
						if (i == __Global.ElLength(sQuery))
						{
							tmpObj = Result_2;
							FreeAndNil(ref tmpObj);
							Result_2 = (TElXPathNode)tmpObj;
							return Result_2;
						}

						// Only top-level slashes split; "a/b[c/d]" gives the steps "a" and
						// "b[c/d]".
						if (LevelRound == 0 && LevelSqare == 0)
						{
							sTmpQuery = __Global.XElCopy(sQuery,StartPos,i - StartPos);
							TmpNode = TElStepNode.CreateNode(sTmpQuery,XPath);
							if (TmpNode == null)
							{
								TElXPathNode.DestroyNode(Result_2);
								Result_2 = null;
								return Result_2;
							}
							
							Result_2.m_listChilds.Add(TmpNode);
							// The next piece starts just after this slash.
							StartPos = i + 1;
						}
						break;
					case '[' :
						++LevelSqare;
						break;
					case ']' :
						--LevelSqare;
						break;
				}

		// The text after the last split is the final step; an empty remainder, as from "a/" or an
		// empty query, fails the parse.
		sTmpQuery = __Global.XElCopy(sQuery,StartPos,i - StartPos);
		if (__Global.ElLength(sTmpQuery) > 0)
			TmpNode = TElStepNode.CreateNode(sTmpQuery,XPath);
		else
			TmpNode = null;

		if (TmpNode == null)
		{
			TElXPathNode.DestroyNode(Result_2);
			Result_2 = null;
			return Result_2;
		}

		Result_2.m_listChilds.Add(TmpNode);
		
		ReleaseString(ref sTmpQuery);
		
		return Result_2;
	}
	
	public ArrayList GetResList(ArrayList List)
	{
		int i;
		
		ArrayList TmpSet;
		ArrayList ResSet;
		object tmpObj;

		ArrayList Result = null;

		// The caller's list is used as the first step's input but is never freed here; only lists
		// this method produced are released.
		TmpSet = List;
		int _i = m_listChilds.Count - 1;
		for (i = 0; i <= _i; ++i)
		{
			ResSet = TmpSet;
			TmpSet = (m_listChilds[i] as TElStepNode).GetResList(ResSet);
			
			if (ResSet != List)
			{
				tmpObj = ResSet;
				FreeAndNil(ref tmpObj);
				ResSet = (ArrayList)tmpObj;
			}
			
			// A null from any step makes the whole path result null.
			if (TmpSet == null)
				return Result;
		}
		
		Result = TmpSet;
		return Result;
	}
}
}
