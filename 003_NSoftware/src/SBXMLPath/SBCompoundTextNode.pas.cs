/*
 * Presents a group of DOM nodes as one character-data node whose value joins the values of its
 * members in the order they were added. Text and CDATA members are loaded on demand before being
 * read. Entity references are turned back into characters for the five predefined names and for
 * decimal codes, and any other member contributes its NodeValue. CanAdd accepts a candidate only
 * when every held node has the same parent as it; Add itself does no such check. AppendTo copies
 * the members into a node set. Setting the value and cloning are not supported and throw.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBArrayUtils;
using SBDateTime;
using SBSystem;
using SBB64;
using SBBaseClasses;
using SBTypes;
using SBLists;
using SBXMLDefs;
using SBXMLCore;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLDefs.__Global;

namespace SBXMLPath
{
	internal class TElXPathCompoundTextNode	: TElXMLDOMCharacterData
	{
	/// <summary>
	/// Member nodes in insertion order; GetNodeValue and AppendTo both walk this order.
	/// </summary>
	protected internal ArrayList FNodes;
	
	
	protected internal override int GetNodeType()
	{
		int Result = (int)TNodeTypes.COMPOUND_TEXT_NODE;
		return Result;
	}
	
	protected internal override String GetLocalName()
	{
		String Result = "#xpath-compound-text";
		return Result;
	}
	
	protected internal override short GetDelayLoadModeType()
	{
		short Result = (short)(TSBDelayLoadMode.dlData);
		return Result;
	}
	
	protected internal override String GetNodeValue()
	{
		String Result = EmptyXMLString;
		TElXMLDOMNode tmpNode;
		String tmpStr;
		String tmpStr2;

        int i;
        i = FNodes.Count -1;
		for (int _i = 0; _i <= i; _i++)
		{
			tmpNode = (TElXMLDOMNode)FNodes[_i];
			
			// An empty member list yields EmptyXMLString.
			if (tmpNode.NodeType == NodeTypes.TEXT_NODE || tmpNode.NodeType == NodeTypes.CDATA_SECTION_NODE)
			{
				// Delay-loaded character data may not have its Data in memory yet, so
				// ReloadData(dlData) fills it before it is read.
				if (!(tmpNode as TElXMLDOMCharacterData).Loaded)
					(tmpNode as TElXMLDOMCharacterData).ReloadData((short)(TSBDelayLoadMode.dlData));
                
				Result = Result + (tmpNode as TElXMLDOMCharacterData).Data;
	
			}
			else 
                if (tmpNode.NodeType == NodeTypes.ENTITY_REFERENCE_NODE)
			{
				tmpStr = tmpNode.NodeValue;
                
				// The member's NodeValue holds the entity name, for example "amp", which becomes
				// "&".
				if (tmpStr == "apos")
					tmpStr2 = "'";
				else if (tmpStr == "amp")
					tmpStr2 = "&";
				else if (tmpStr == "lt")
					tmpStr2 = "<";
				else if (tmpStr == "gt")
					tmpStr2 = ">";
				else if (tmpStr == "quot")
					tmpStr2 = "\"";
				else if (StrToIntDef(tmpStr,-1) >= 0)
                tmpStr2 = ((char)(int)(short)(StrToInt(tmpStr))).ToString();
				else
					tmpStr2 = "&" + tmpStr + ";";
                    
				Result = Result + tmpStr2;
			}
			else 
                Result = Result + tmpNode.NodeValue;
                
		}
		
		return Result;
	}

    protected internal override void SetNodeValue(String aValue)
	{
		throw new EElNotImplementedError("NodeValue setter is not implemented");
	}
	
	
	
	/// <summary>
	/// Created with no owner document; the node exists only to carry the grouped members.
	/// </summary>
	public TElXPathCompoundTextNode()
		: base(null)
	{
		FNodes = new ArrayList();
	}
	
	public override void Destroy()
	{
		object tmpObj;
		tmpObj = FNodes;
		FreeAndNil(ref tmpObj);
		FNodes = (ArrayList)tmpObj;
		base.Destroy();
	}
	
	public void AppendTo(TElXMLNodeSet List)
	{
		TElXMLDOMNode tmpNode;
		int i;
		i = FNodes.Count - 1;
		for (int _i = 0; _i <= i; _i++)
		{
			tmpNode = (TElXMLDOMNode)FNodes[_i];
			List.Add(tmpNode);
		}
	}

    public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
    {
        throw new EElNotImplementedError("CloneNode method is not implemented");
    }
	
	public void Add(TElXMLDOMNode Node)
	{
		FNodes.Add(Node);
	}
	
	public bool CanAdd(TElXMLDOMNode TestNode)
	{
		bool Result = true;

		TElXMLDOMNode tmpNode;
		int i;

		// An empty group accepts any first node.
		if (FNodes.Count == 0)
			return Result;
		i = FNodes.Count - 1;
		for (int _i = 0; _i <= i; _i++)
		{
			tmpNode = (TElXMLDOMNode)FNodes[_i];
			// Parents are compared by reference, so the members of one group are always siblings.
			if (tmpNode.ParentNode != TestNode.ParentNode)
			{
				Result = false;
				return Result;
			}
		}
		
		return Result;
	}
	}
}
