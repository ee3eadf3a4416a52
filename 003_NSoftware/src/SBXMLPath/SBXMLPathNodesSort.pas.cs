/*
 * Orders DOM nodes by their position in the document, for use as an IComparer when sorting node
 * lists. For each node it builds the chain of ancestors from the root down to the node, stepping
 * from an attribute to its owner element instead of its parent. It then finds where the two chains
 * first differ. An ancestor sorts before its descendants, an attribute sorts before a
 * non-attribute at the same level, and otherwise the RelativeIndex of the two differing nodes
 * decides.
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
	internal class TNodesSortFunc	: System.Collections.IComparer
	{
		public int Compare(object Item1, object Item2)
		{
			int Result = default(int);

			TElXMLDOMNode Node1;
			TElXMLDOMNode Node2;
			TElXMLDOMNode curNode;

			ArrayList Tr1;
			ArrayList Tr2 = null;
			object tmpTr;
			int i;
			
			// Equal references, including two nulls, compare as 0 before any chain is built.
			Node1 = Item1 as TElXMLDOMNode;
			Node2 = Item2 as TElXMLDOMNode;
			if (Node1 == Node2)
			{
				Result = 0;
				return Result;
			}
			
			Tr1 = new ArrayList();
			try 
			{
				
				curNode = Node1;
				while (curNode != null)
				{
					// Inserting at index 0 leaves the root at Tr1[0] and the node itself last.
					Tr1.Insert(0, curNode);
					if (curNode.NodeType == NodeTypes.ATTRIBUTE_NODE)
						curNode = (curNode as TElXMLDOMAttr).OwnerElement;
					else if (curNode == curNode.ParentNode)
						curNode = null;
					else 
                        curNode = curNode.ParentNode;
				}
				Tr2 = new ArrayList();
				try 
				{
					
					curNode = Node2;
					while (curNode != null)
					{
						Tr2.Insert(0, curNode);
						if (curNode.NodeType == NodeTypes.ATTRIBUTE_NODE)
							curNode = (curNode as TElXMLDOMAttr).OwnerElement;
						else if (curNode == curNode.ParentNode)
							curNode = null;
						else 
                            curNode = curNode.ParentNode;
					}
                    
					i = 0;
					// After this loop i is the length of the shared prefix; for chains [doc, a, b]
					// and [doc, a, c], i is 2.
					while (i < Tr1.Count && i < Tr2.Count && Tr1[i] == Tr2[i])
						++i;
					// No shared root means the nodes are in different trees; only an
					// attribute/non-attribute difference orders them, else they compare as equal.
					if (i == 0)
					{
						if ((Tr1[0] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE && !((Tr2[0] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE) )
							Result = -1;
						else if ((Tr2[0] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE && !((Tr1[0] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE) )
							Result = 1;
						else 
                            Result = 0;
						return Result;
					}
                    
					// Tr1 is a prefix of Tr2, so Node1 is an ancestor of Node2 and comes first.
					if (i == Tr1.Count)
						Result = -1;
					else if (i == Tr2.Count)
						Result = 1;
					else if ((Tr1[i] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE && !((Tr2[i] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE) )
						Result = -1;
					else if ((Tr1[i] as TElXMLDOMNode).NodeType != NodeTypes.ATTRIBUTE_NODE && (Tr2[i] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE)
						Result = 1;
					else if ((Tr1[i] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE && (Tr2[i] as TElXMLDOMNode).NodeType == NodeTypes.ATTRIBUTE_NODE)
					{
						Result = 0;
						// For [doc, a, b] and [doc, a, c], b and c are compared; if b has
						// RelativeIndex 0 and c has 2, the result is -1.
						if ((Tr1[i] as TElXMLDOMNode).RelativeIndex < (Tr2[i] as TElXMLDOMNode).RelativeIndex)
							Result = -1;
						else if ((Tr1[i] as TElXMLDOMNode).RelativeIndex > (Tr2[i] as TElXMLDOMNode).RelativeIndex)
							Result = 1;
					}
					else 
					{
						Result = 0;
						if ((Tr1[i] as TElXMLDOMNode).RelativeIndex < (Tr2[i] as TElXMLDOMNode).RelativeIndex)
							Result = -1;
						else if ((Tr1[i] as TElXMLDOMNode).RelativeIndex > (Tr2[i] as TElXMLDOMNode).RelativeIndex)
							Result = 1;
					}
				}
				finally 
				{
					Tr1.Clear();
					tmpTr = Tr1;
					FreeAndNil(ref tmpTr);
					Tr1 = (ArrayList)tmpTr;
				}
			}
			finally 
			{
				Tr2.Clear();
				tmpTr = Tr2;
				FreeAndNil(ref tmpTr);
				Tr2 = (ArrayList)tmpTr;
			}
			
			return Result;
		}
	}
}
