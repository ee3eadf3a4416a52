/*
 * Implements the Office Open XML relationship transform for XML signatures. It keeps a list of
 * relationship IDs and a list of relationship types, and reads and writes them as
 * RelationshipReference and RelationshipsGroupReference children of the Transform element. Each
 * TransformData overload clears earlier results and sends its input nodes through TransformNode.
 * TransformNode loads a node as a relationship set, keeps only the entries the lists select, sorts
 * them by ID and serializes the result into the node's own document. MetaClass lets callers create
 * instances and query the type without naming the class.
 */
namespace SBOfficeXMLCore
{
	using System;

	using SBConstants;
	using SBStructUtils;
	using SBUtils;
	using SBStrUtils;
	using SBXMLConsts;
	using SBXMLDefs;
	using SBXMLCore;
	using SBOfficeCommon;
	
    public class TElOfficeOpenXMLRelationshipTransform : SBXMLTransform.TElXMLTransform
	{
		/// <summary>
		/// Both lists hold only unique, non-empty strings, a rule that AddSourceId and
		/// AddSourceType keep.
		/// </summary>
		private SBStringList.TElStringList FSourceIds;
		private SBStringList.TElStringList FSourceTypes;
		
		private int GetSourceIdCount()
		{
			int result = 0;
			result = FSourceIds.Count;
			return result;
		}
		
		private int GetSourceTypeCount()
		{
			int result = 0;
			result = FSourceTypes.Count;
			return result;
		}
		
		private string GetSourceId(int Index)
		{
			string result = null;
			result = FSourceIds[Index];
			return result;
		}
		
		private string GetSourceType(int Index)
		{
			string result = null;
			result = FSourceTypes[Index];
			return result;
		}

		/// <summary>
		/// Copies the algorithm URI and both selection lists into a new instance; transformed
		/// results and reference nodes are not copied.
		/// </summary>
		protected internal override SBXMLTransform.TElXMLTransform Clone()
		{
			int i = 0;
			SBXMLTransform.TElXMLTransform result = new TElOfficeOpenXMLRelationshipTransform();
			
			result.TransformAlgorithmURI = this.FTransformAlgorithmURI;
			for (i = 0; i <= FSourceIds.Count - 1; i++)
				((TElOfficeOpenXMLRelationshipTransform) result).FSourceIds.Add(FSourceIds[i]);
			for (i = 0; i <= FSourceTypes.Count - 1; i++)
				((TElOfficeOpenXMLRelationshipTransform) result).FSourceTypes.Add(FSourceTypes[i]);
			return result;
		}
		
		public TElOfficeOpenXMLRelationshipTransform() : base()
		{
			FTransformProperties = new SBBaseClasses.TElSet((short) 2);
			FSourceIds = new SBStringList.TElStringList();
			FSourceTypes = new SBStringList.TElStringList();
		}
		
		public override void Destroy()
		{
			object TempObj = null;
			
			TempObj = FSourceTypes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSourceTypes = (SBStringList.TElStringList) TempObj;
			TempObj = FSourceIds;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSourceIds = (SBStringList.TElStringList) TempObj;
			base.Destroy();
		}
		
		public override string GetDefaultTransformAlgorithmURI()
		{
			string result = null;
			result = __Global.ooxmlTransformRelationship.DefaultVersion;
			return result;
		}
		
		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool result = false;
			result = __Global.ooxmlTransformRelationship.IsEqual(Algorithm);
			return result;
		}
		
		public override SBXMLTransform.TElXMLTransform CreateInstance()
		{
			SBXMLTransform.TElXMLTransform result = null;
			result = new TElOfficeOpenXMLRelationshipTransform();
			return result;
		}
		
		public override void Clear()
		{
			base.Clear();
			FSourceIds.Clear();
			FSourceTypes.Clear();
		}
		
		public int AddSourceId(string SourceId)
		{
			int result = 0;
			string id = SourceId;
			string t_id = id;
			// A null or empty ID is ignored and gives -1. An ID already present returns its
			// existing index instead of being added again, so adding "rId1" twice to an empty list
			// yields 0 both times.
			if (((t_id != null) ? t_id.Length : 0) <= 0)
			{
				result = -1;
				return result;
			}
			result = FSourceIds.IndexOf(id);
			if (result < 0) 
				result = FSourceIds.Add(id);
			SBUtils.__Global.ReleaseString(ref id);
			return result;
		}
		
		public int AddSourceType(string SourceType)
		{
			int result = 0;
			string st = SourceType;
			string t_st = st;
			// Follows the same rules as AddSourceId: an empty type gives -1, and a duplicate
			// returns the existing index.
			if (((t_st != null) ? t_st.Length : 0) <= 0)
			{
				result = -1;
				return result;
			}
			result = FSourceTypes.IndexOf(st);
			if (result < 0) 
				result = FSourceTypes.Add(st);
			SBUtils.__Global.ReleaseString(ref st);
			return result;
		}
		
		public void DeleteSourceId(int Index)
		{
			FSourceIds.RemoveAt(Index);
		}
		
		public void DeleteSourceType(int Index)
		{
			FSourceTypes.RemoveAt(Index);
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			// The base call runs Clear, which this class overrides to empty both lists, so loading
			// replaces earlier selections rather than adding to them; the base call also rejects
			// an unsupported Algorithm.
			base.LoadFromXML(Element);
			for (TElXMLDOMNode child = Element.FirstChild; child != null; child = child.NextSibling)
			{
				// Node types 1, 3 and 8 are DOM element, text and comment nodes. Text and comments
				// are skipped, and any other child aborts the load, including an element with
				// another name or namespace.
				if ((child.NodeType == (short) 1) && (child.LocalName == "RelationshipReference") && (child.NamespaceURI == "http://schemas.openxmlformats.org/package/2006/digital-signature"))
					this.AddSourceId(((TElXMLDOMElement) child)["SourceId"]);
				else if ((child.NodeType == (short) 1) && (child.LocalName == "RelationshipsGroupReference") && (child.NamespaceURI == "http://schemas.openxmlformats.org/package/2006/digital-signature"))
					this.AddSourceType(((TElXMLDOMElement) child)["SourceType"]);
				else if ((child.NodeType != (short) 8) && (child.NodeType != (short) 3))
					throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = null;
			TElXMLDOMElement el = null;
			int i = 0;
			
			result = base.SaveToXML(Document, Formatter);
			// IDs are written before types, each as its own child element, and LoadFromXML accepts
			// them back in any order.
			for (i = 0; i <= FSourceIds.Count - 1; i++)
			{
				el = Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/digital-signature", "RelationshipReference");
				el["SourceId"] = this[i];
				TElXMLCustomFormatter.AppendElement(Formatter, result, el);
			}
			for (i = 0; i <= FSourceTypes.Count - 1; i++)
			{
				el = Document.CreateElementNS("http://schemas.openxmlformats.org/package/2006/digital-signature", "RelationshipsGroupReference");
				el["SourceType"] = get_SourceTypes(i);
				TElXMLCustomFormatter.AppendElement(Formatter, result, el);
			}
			return result;
		}
		
		public override short TransformData(byte[] Data)
		{
			short result = 0;
			TElXMLDOMDocument doc = null;
			
			// Frees the results of any earlier call before the data is parsed.
			ClearData();
			try
			{
				doc = SBXMLTransform.__Global.LoadDocumentFromData(Data);
				try
				{
				    result = TransformData(doc.DocumentElement, null);
				}
				finally
				{
                    object TempObj = doc;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					doc = (TElXMLDOMDocument) TempObj;
				}
			}
			catch (Exception E)
			{
				// Exceptions the default handler claims are rethrown unchanged; any other
				// exception is wrapped in a transform error that carries the original message.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElXMLTransformError(725514, "Cann't apply {0} transform to binary data. ({1})", "OOXML Relationship", E.Message);
			}
			return result;
		}
		
		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			short result = 0;
			ClearData();
			result = 2;
			if (Node == null)
				return result;
			FTransformedNode = this.TransformNode(Node);
			// Without an explicit reference, the parent of the input node becomes the reference
			// node.
			if (Reference != null)
				FReferenceNode = Reference;
			else
				FReferenceNode = Node.ParentNode;
			return result;
		}
		
		public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			short result = 0;
			TElXMLDOMNode resultRoot = null;
			TElXMLDOMNode node = null;
			int i = 0;
			
			ClearData();
			result = 4;
			if ((Nodes == null) || (Nodes.Length <= 0))
				return result;
			// A placeholder element from the first node's document collects the filtered results
			// so they can be exposed as one node list.
			resultRoot = Nodes[0].OwnerDocument.CreateElement(" ");
			FTransformedNodes = new TElXMLDOMNodeList(resultRoot, true);
			FReferenceNodes = new TElXMLDOMNode[Nodes.Length];
			for (i = 0; i <= Nodes.Length - 1; i++)
			{
				node = this.TransformNode(Nodes[i]);
				// Nodes that TransformNode rejects are skipped, which leaves a null slot at that
				// index in FReferenceNodes.
				if (node != null)
				{
					resultRoot.AppendChild(node);
					// A non-empty Reference array is indexed in step with Nodes, so it must hold
					// at least as many entries; otherwise each node's parent is used.
					if (((Reference != null) ? Reference.Length : 0) > 0)
						FReferenceNodes[i] = Reference[i];
					else
						FReferenceNodes[i] = Nodes[i].ParentNode;
				}
			}
			return result;
		}
		
		public TElXMLDOMNode TransformNode(TElXMLDOMNode Node)
		{
			TElXMLDOMNode result = null;
			TElOfficeOpenXMLRelationships relationships = null;
			bool[] mask = null;
			string value = null;
			int i = 0;
			int j = 0;
			
			SBUtils.__Global.SetLength(ref mask, 0);
			// Only an element can hold relationships, so any other node yields null.
			if (!(Node is TElXMLDOMElement))
			{
				result = null;
				return result;
			}
			relationships = new TElOfficeOpenXMLRelationships();
			try
			{
				relationships.LoadFromXML((TElXMLDOMElement) Node);
				// mask[j] becomes true when relationship j matches any listed type or ID. With
				// rId1 of type A, rId2 of type B and rId3 of type A, source type A plus source ID
				// rId2 keeps all three, while type A alone drops rId2.
				SBUtils.__Global.SetLength(ref mask, relationships.Count);
				for (i = 0; i <= SourceTypeCount - 1; i++)
				{
					value = get_SourceTypes(i);
					for (j = 0; j <= relationships.Count - 1; j++)
					{
						if ((!mask[j]) && (relationships[j].RelationshipType == value))
							mask[j] = true;
					}
				}
				for (i = 0; i <= SourceIdCount - 1; i++)
				{
					value = this[i];
					for (j = 0; j <= relationships.Count - 1; j++)
					{
						if ((!mask[j]) && (relationships[j].ID == value))
							mask[j] = true;
					}
				}
				// Deleting from the end keeps mask aligned with the entries not yet checked.
				for (i = relationships.Count - 1; i >= 0; i--)
				{
					if (!mask[i])
						relationships.Delete(i);
				}
				relationships.SortRelationshipsById();
				// The filtered set is serialized into the input node's document, and the temporary
				// relationships object is freed afterwards on both the success and the
				// swallowed-exception paths.
				result = relationships.SaveToXML(Node.OwnerDocument);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				// After a swallowed exception the node is treated as untransformable and the
				// result is null.
				result = null;
			}
			object TempObj = relationships;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			relationships = (TElOfficeOpenXMLRelationships) TempObj;
			SBUtils.__Global.ReleaseArray(ref mask);
			SBUtils.__Global.ReleaseString(ref value);
			return result;
		}
		
		public int SourceIdCount
		{
			get
			{
				return GetSourceIdCount();
			}
		}

		public int SourceTypeCount
		{
			get
			{
				return GetSourceTypeCount();
			}
		}
		
		/// <summary>
		/// Exposed as the SourceIds indexer; source types are read through the get_SourceTypes
		/// method instead.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SourceIds")]
		public string this[int Index]
		{
			get
			{
				return GetSourceId(Index);
			}
		}
		
		public string get_SourceTypes(int Index)
		{
			return GetSourceType(Index);
		}
		
		public override SBXMLTransform.TElXMLTransform.MetaClass GetMetaClass()
		{
			return TElOfficeOpenXMLRelationshipTransform.MetaClass.Instance;
		}

		new public class MetaClass : SBXMLTransform.TElXMLTransform.MetaClass
		{
			new public static readonly TElOfficeOpenXMLRelationshipTransform.MetaClass Instance;

            protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElOfficeOpenXMLRelationshipTransform.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElOfficeOpenXMLRelationshipTransform);
			}

			public override object @new()
			{
                return new TElOfficeOpenXMLRelationshipTransform();
			}

		}

	}

}
