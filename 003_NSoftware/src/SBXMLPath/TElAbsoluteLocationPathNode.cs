/*
 * Parses and evaluates an absolute XPath location path that starts at the document root.
 * CreateNode removes the leading slash, turns a leading "//" into a descendant-or-self::node()
 * step, and parses the rest as a relative path. The resulting steps are then moved into a new
 * absolute node. GetResList climbs from the first context node to the root and runs the steps from
 * there.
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
public class TElAbsoluteLocationPathNode	: TElXPathNode
{
	
	public TElAbsoluteLocationPathNode(TElXPath XPath) : base(XPath)
	{
		m_iNodeType = TXPATH_NODE_TYPE.xnt_AbsoluteLocationPath;
	}
	
	public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
	{
		int i;

		TElXPathNode Result = null; 
		
		TElXPathNode TmpNode;
		sQuery = TElXPathNode.CutSpaceHead(sQuery);
		// "//a" becomes "descendant-or-self::node()/a", while "/a" becomes "a".
		if (__Global.ElLength(sQuery) > 1 && sQuery[1] == '/')
			sQuery = "descendant-or-self::node()" + __Global.XElCopy(sQuery,1,__Global.ElLength(sQuery) - 1);
		else
			sQuery = __Global.XElCopy(sQuery,1,__Global.ElLength(sQuery) - 1);
		// A bare "/" leaves nothing, so "." selects the root itself.
		if (sQuery == "")
			sQuery = ".";
		TmpNode = TElRelativeLocationPathNode.CreateNode(sQuery,XPath);
		
		if (TmpNode != null)
		{
			Result = new TElAbsoluteLocationPathNode(XPath);
			
			i = TmpNode.m_listChilds.Count - 1;
			for (int _i = 0; _i <= i; _i++)
			{
				Result.m_listChilds.Add(TmpNode.m_listChilds[_i]);
			}
			
			// The list is emptied before DestroyNode so the temporary node no longer holds the
			// steps now owned by the new node.
			TmpNode.m_listChilds.Clear();
			TElXPathNode.DestroyNode(TmpNode);
		}
		
		return Result;
	}
	
	public ArrayList GetResList(ArrayList List)
	{

		int i;

		ArrayList Result = null;
		ArrayList ResSet;
		ArrayList TmpSet;
		TElXMLDOMNode Doc;
		object tmpObj;

		// An empty context gives null because no node is available to find the root from.
		if (List.Count == 0)
			return Result;

		ResSet = new ArrayList();

		Doc = List[0] as TElXMLDOMNode;


		// The root is the first ancestor with no parent; every other context node is ignored.
		while (Doc.ParentNode != null)
		{
			Doc = Doc.ParentNode;
		}

		ResSet.Add(Doc);
		Result = null;
		TmpSet = ResSet;


		i = m_listChilds.Count - 1;
		for (int _i = 0; _i <= i; _i++)
		{
			ResSet = TmpSet;
			TmpSet = (m_listChilds[_i] as TElStepNode).GetResList(ResSet);

			// Every input list is freed after use, including the first one that holds only the
			// root.
			tmpObj = ResSet;
			FreeAndNil(ref tmpObj);
			ResSet = (ArrayList)tmpObj;

			if (TmpSet == null)
				return Result;
		}
		
		Result = TmpSet;
		return Result;
	}
}
}
