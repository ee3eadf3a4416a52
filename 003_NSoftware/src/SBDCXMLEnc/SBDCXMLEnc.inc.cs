/*
 * Converts a tree of TElDCNode objects to and from XML. Encode creates a DOM root element named
 * after the root node, fills it through SaveNode, and saves it without a BOM. Decode parses the
 * stream as UTF-8 and copies the document element into the given root through LoadNode. Each
 * element attribute corresponds to one "name=value" string in a node's Params.
 */
namespace SBDCXMLEnc
{
    using SBDCEnc;

public class TElDCXMLEncoding : TElDCEncoding
{
	
	protected void LoadNode(SBXMLCore.TElXMLDOMDocument Doc, SBXMLCore.TElXMLDOMElement Elem, SBDCEnc.TElDCNode Node)
	{
		Node.Name = Elem.LocalName;
		int i;
		int ChildrenCnt;
		string P;
		// Each attribute is appended to Params as "localname=value", after any entries already
		// there.
		ChildrenCnt = Elem.Attributes.Count-1;
		for (i = 0; i <= ChildrenCnt; i++)
		{
			P = Elem.Attributes[i].LocalName + "=" + Elem.Attributes[i].NodeValue;
			Node.Params.Add(P);
		}
		if (Elem.ChildNodes != null)
		{
			ChildrenCnt = Elem.ChildNodes.Length - 1;
			for (i = 0; i <= ChildrenCnt; i++)
			{
				// Each text child overwrites Value, so with several text children the last one is
				// kept.
				if (Elem.ChildNodes[i] is SBXMLCore.TElXMLDOMText)
					Node.Value = (Elem.ChildNodes[i] as SBXMLCore.TElXMLDOMText).Data;
				else if (Elem.ChildNodes[i] is SBXMLCore.TElXMLDOMElement)
				{
					// AddNode returns the new child's index, which is used to fetch that child for
					// the recursive load.
					int SubNode = Node.AddNode();
					LoadNode(Doc, Elem.ChildNodes[i] as SBXMLCore.TElXMLDOMElement, Node[SubNode]);
				}
			}
		}
	}

	protected void SaveNode(SBXMLCore.TElXMLDOMDocument Doc, SBXMLCore.TElXMLDOMElement Elem, SBDCEnc.TElDCNode Node)
	{
		// A node with a non-empty Value, or with no children, is written as a text node, and its
		// children are then not written.
		if ((Node.Value != null && Node.Value.Length > 0) || (Node.NodeCount == 0))
			Elem.AppendChild(Doc.CreateTextNode(Node.Value));
		else
		{
			int ChildrenCnt = Node.NodeCount-1;
			for (int i = 0; i <= ChildrenCnt; i++)
			{
				SBXMLCore.TElXMLDOMElement SubElem = Doc.CreateElement(Node[i].Name);
				Elem.AppendChild(SubElem);
				SaveNode(Doc, SubElem, Node[i]);
			}
		}
		int ChildrenCnt1 = Node.Params.Count-1;
		for (int i = 0; i <= ChildrenCnt1; i++)
		{
			string P = Node.Params[i];
			string Key, Val;
			// Each Params entry is split into Key and Val and set as an attribute on Elem.
			SBStrUtils.__Global.StringSplitPV(P, out Key, out Val);
			Elem[Key] = Val;
		}
	}

	public override void Encode(SBDCEnc.TElDCNode Root, System.IO.Stream Stream)
	{
		SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
		try
		{
			Doc.WriteBOM = false;
			SBXMLCore.TElXMLDOMElement Elem = Doc.CreateElement(Root.Name);
			Doc.AppendChild(Elem);
			SaveNode(Doc, Elem, Root);
			Doc.SaveToStream(Stream);
		}
		finally
		{
			// FreeAndNil takes an object by ref, so the document passes through an object
			// variable.
			object DocObj = Doc;
			SBUtils.__Global.FreeAndNil(ref DocObj);
			Doc = (SBXMLCore.TElXMLDOMDocument)DocObj;
		}
	}

	public override void Decode(SBDCEnc.TElDCNode Root, System.IO.Stream Stream, int Count)
	{
		SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
		try
		{
			// The stream is always read as UTF-8. A positive Count limits the read to that many
			// bytes; otherwise the rest of the stream is read.
			if (Count > 0)
			{
				byte[] Buf = new byte[Count];
				int Done = SBStreams.__Global.StreamRead(Stream, ref Buf, 0, Count);
				// Only the Done bytes actually read are parsed.
				Stream = new System.IO.MemoryStream(Buf, 0, Done);
			}
			Doc.LoadFromStream(Stream, false, 4, "utf-8", false);
			LoadNode(Doc, Doc.DocumentElement, Root);
		}
		finally
		{
			object DocObj = Doc;
			SBUtils.__Global.FreeAndNil(ref DocObj);
			Doc = (SBXMLCore.TElXMLDOMDocument)DocObj;
		}
	}

	public override string GetName()
	{
		string result;
		result =  "XML";
		return result;
	}

	public override string GetDescription()
	{
		string result;
		result =  "XML DC encoding";
		return result;
	}

	public TElDCXMLEncoding()
	{
	}

}
}
