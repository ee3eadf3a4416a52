// The XPath selection methods of TElXMLDOMNode, split out of
// SBXMLCore/SBXMLCore.Node.cs. They need SBXMLPath.TElXPath, which stands in
// SBXMLPath/SBXMLPath.XPath.cs.
using System;
using SBXMLDefs;
using SBxCanon;
using SBUtils;
using Org.Mentalis.Security.Cryptography;
using SBX509;
using SBX520Attributes;
using SBCustomCertStorage;
using SBXMLParser;
using SBXMLUtils;
using SBXMLEnc;
using SBAlgorithm;
using SBCrypto;
using SBMessages;
using SBSOAP;
using SBXMLSec;
using SBStrUtils;
using SBXMLCharsets;
using SBConstants;
using SBXMLNS;
using SBBaseClasses;
using SBMSUtils;
using SBRandom;
namespace SBXMLCore
{
	public abstract partial class TElXMLDOMNode
	{
		public TElXMLNodeSet SelectNodes(string XPath)
		{
			TElXMLDOMNode DE1 = this;
			if (DE1.OwnerDocument.FDefaultNSMap == null)
				DE1.OwnerDocument.FDefaultNSMap = new TElXMLNamespaceMap();
			TElXMLNodeSet Result = SelectNodes(XPath, DE1.OwnerDocument.FDefaultNSMap);
			return Result;
		}

		public TElXMLNodeSet SelectNodes(string XPath, TElXMLNamespaceMap NSMap)
		{
			SBXMLPath.TElXPath Path = new SBXMLPath.TElXPath();
			TElXMLNodeSet Result;
			try
			{
				if (!__Global.XMLCharPropsInitialized)
					__Global.InitializeXMLCharProps();
				Result = new TElXMLNodeSet(false);
				// When the map binds a non-empty default namespace, it is reset to empty before
				// the query, so unprefixed names in the path match no-namespace nodes.
				if (!string.IsNullOrEmpty(NSMap.FindNamespace("")))
					NSMap.AddNamespace("", "");
				Path.ProcessQuery(XPath, Result, this, NSMap, null);
			}
			finally
			{
				object tmpObj = (object)Path;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				Path = ((SBXMLPath.TElXPath)tmpObj);
			}
			return Result;
		}

		public TElXMLDOMNode SelectFirstNode(string XPath)
		{
			TElXMLDOMNode DE1 = this;
			if (DE1.OwnerDocument.FDefaultNSMap == null)
				DE1.OwnerDocument.FDefaultNSMap = new TElXMLNamespaceMap();
			TElXMLDOMNode Result = SelectFirstNode(XPath, DE1.OwnerDocument.FDefaultNSMap);
			return Result;
		}

		public TElXMLDOMNode SelectFirstNode(string XPath, TElXMLNamespaceMap NSMap)
		{
			TElXMLDOMNode Result = null;
			TElXMLNodeSet Nodes;
			Nodes = SelectNodes(XPath, NSMap);
			TElXMLDOMNode with_1;
			if (Nodes.Count > 0)
			{
				with_1 = Nodes[0];
				Result = with_1;
			}
			// The node set is freed after reading; it is created with false, so the nodes it
			// returned are not released with it.
			object tmpObj = (object)Nodes;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			Nodes = ((TElXMLNodeSet)tmpObj);
			return Result;
		}

		public TElXMLDOMElement SelectFirstElement(string XPath)
		{
			TElXMLDOMNode DE1 = this;
			if (DE1.OwnerDocument.FDefaultNSMap == null)
				DE1.OwnerDocument.FDefaultNSMap = new TElXMLNamespaceMap();
			TElXMLDOMElement Result = SelectFirstElement(XPath, DE1.OwnerDocument.FDefaultNSMap);
			return Result;
		}

		public TElXMLDOMElement SelectFirstElement(string XPath, TElXMLNamespaceMap NSMap)
		{
			TElXMLDOMElement Result = null;
			TElXMLNodeSet Nodes;
			TElXMLDOMNode Node;
			int I;
			Nodes = SelectNodes(XPath, NSMap);
			int LoopTo = Nodes.Count - 1;
			for (I = 0; I <= LoopTo; I++)
			{
				Node = Nodes[I];
				// Type 1 is an element; non-element matches are skipped until the first element in
				// the result.
				if (Node.NodeType == 1)
				{
					Result = ((Node as TElXMLDOMElement));
					break;
				}
			}
			object tmpObj = (object)Nodes;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			Nodes = ((TElXMLNodeSet)tmpObj);
			return Result;
		}
	}
}
