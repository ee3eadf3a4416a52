/*
 * Holds an ordered list of transforms that it loads from a Transforms element, saves back to one,
 * and runs in sequence. TransformData first builds an optimized copy of the chain: neighbouring
 * canonicalization steps are merged and null transforms are dropped. Each step then gets the
 * previous step's output, whether bytes, one node or a node list, chosen by the status code that
 * step returned. A node or node list left over at the end is canonicalized with the caller's
 * method. The chain owns the objects it holds, because Delete, Clear and Destroy free them.
 */
using System;

using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBUtils;
using SBLists;
using SBBaseClasses;

namespace SBXMLTransform
{
public class TElXMLTransformChain : TElXMLCustomElement
{
	/// <summary>
	/// Namespace for the saved Transforms element; when it is empty, SaveToXML uses the XML-DSig
	/// namespace.
	/// </summary>
	protected string FNamespaceURI;
	protected ArrayList FTransforms;

	private const short xfpCanConcat = 1;
	private const short xfpSupportsNodeSetClass = 2;

	/// <summary>
	/// Status codes a transform returns for byte, single-node and node-list output; TransformData
	/// dispatches on them.
	/// </summary>
	private const short trSuccess = 1;
	private const short trNodeResult = 2;
	private const short trNodeListResult = 4;

	private const short xeElement = 1;
	private const short xeText = 3;
	private const short xeComment = 8;

	/// <summary>
	/// Runs the unit's global initialization once, before this type is first used.
	/// </summary>
	static TElXMLTransformChain()
	{
		__Global.Initialize();
	}

	/// <summary>
	/// Builds a new chain of copies. The original list is split into segments, each ending at a
	/// transform without xfpSupportsNodeSetClass or at the last transform. Within a segment, each
	/// canonicalization step is offered to one fresh TElXMLC14NTransform, which starts as xcmCanon.
	/// The steps it absorbs appear once, after the segment's other transforms, and the steps it
	/// refuses are cloned in their original place. Example: xcmCanon, X, xcmCanonComment, where all
	/// three support node sets, becomes X followed by one xcmCanonComment step.
	/// </summary>
	protected TElXMLTransformChain OptimizeTransformChain()
	{
		TElXMLTransform Transform;
		TElXMLC14NTransform LTransform;
		int Index;
		int LastIndex;
		int i;
		bool LC14N;
		TElXMLTransformChain Result = new TElXMLTransformChain("");
		LTransform = null;
		LastIndex = 0;
		int stop = FTransforms.Count - 1;
		i = 0;
		if (i <= stop)
		{
			stop++;
			do
			{
				if (!TElSet.op_In((object)xfpSupportsNodeSetClass, ((TElXMLTransform)FTransforms[i]).FTransformProperties) || i >= FTransforms.Count - 1)
				{
					LTransform = new TElXMLC14NTransform();
					LC14N = false;
					if (TElSet.op_In((object)xfpSupportsNodeSetClass, ((TElXMLTransform)FTransforms[i]).FTransformProperties))
					{
						Index = i;
					}
					else
					{
						// A step without node-set support closes the segment without belonging to
						// it; it is added separately further down.
						Index = i - 1;
					}
					int stop1 = Index;
					for (int j = LastIndex; j <= stop1; j++)
					{
						Transform = (TElXMLTransform)FTransforms[j];
						if (Transform is TElXMLC14NTransform)
						{
							if (LTransform.ConcatTransforms(Transform, false))
							{
								LC14N = true;
							}
							else
							{
								Result.Add(Transform.Clone());
							}
						}
						else
						{
							AddOptimizedTransform(Result, Transform);
						}
					}
					if (LC14N)
					{
						Result.Add(LTransform);
					}
					else
					{
						// No step merged into the fresh instance, so it is freed rather than
						// added.
						object t1 = LTransform;
						SBUtils.__Global.FreeAndNil(ref t1);
						LTransform = (TElXMLC14NTransform)t1;
					}
					if (!TElSet.op_In((object)xfpSupportsNodeSetClass, ((TElXMLTransform)FTransforms[i]).FTransformProperties))
					{
						AddOptimizedTransform(Result, (TElXMLTransform)FTransforms[i]);
					}
					LastIndex = i + 1;
				}
				i++;
			} while (i != stop);
		}
		return Result;
	}
	
	/// <summary>
	/// Result starts as Data, or empty. In each step a pending node list is used first, then a
	/// pending node, then non-empty bytes. Each input is cleared once it has been passed on, so it
	/// is consumed only once. With an empty chain the loop does not run: Data comes back unchanged,
	/// or a given node is canonicalized directly.
	/// </summary>
	protected byte[] TransformData(byte[] Data, TElXMLDOMNode Node, TElXMLDOMNodeList Nodes, TElXMLDOMNode ReferenceNode, TElXMLDOMNode[] ReferenceNodes, short CanonicalizationMethod)
	{
		byte[] Result = null;
		int buf1 = (Data != null) ? Data.Length : 0;
		if (buf1 > 0)
		{
			Result = Data;
		}
		else
		{
			SBUtils.__Global.SetLength(ref Result, 0);
		}
		short Status = trSuccess;
		TElXMLTransformChain OptChain = OptimizeTransformChain();
		try
		{
			TElXMLTransform Transform;
			int stop = OptChain.Count - 1;
			for (int i = 0; i <= stop; i++)
			{
				Transform = OptChain[i];
				// An XPath Filter 2.0 step that uses here() is only accepted as the first step of
				// the optimized chain.
				if (Transform is TElXMLXPathFilter2Transform && i > 0 && ((TElXMLXPathFilter2Transform)Transform).ExpressionHasHereFunction())
				{
					throw new EElXMLTransformError(725510, "XPath Filter 2.0 transform that contains expression with here() function should be a first transform in the transform chain (not supported)");
				}
				if (Nodes != null)
				{
					Status = Transform.TransformData(Nodes, ReferenceNodes);
					Nodes = null;
				}
				else
				{
					if (Node != null)
					{
						Status = Transform.TransformData(Node, ReferenceNode);
						Node = null;
					}
					else
					{
						int buf2 = (Result != null) ? Result.Length : 0;
						if (buf2 > 0)
						{
							Status = Transform.TransformData(Result);
							SBUtils.__Global.SetLength(ref Result, 0);
						}
						else
						{
							if (Status == trNodeListResult)
							{
								Status = Transform.TransformData(Nodes, ReferenceNodes);
							}
							else
							{
								if (Status == trNodeResult)
								{
									Status = Transform.TransformData(Node, ReferenceNode);
								}
								else
								{
									Status = Transform.TransformData(Result);
								}
							}
						}
					}
				}
				// Collects each step's output by its status. Any status other than these three
				// leaves the pending inputs as they were.
				if (Status == trSuccess)
				{
					Result = Transform.TransformedData;
				}
				else
				{
					if (Status == trNodeResult)
					{
						Node = Transform.TransformedNode;
						ReferenceNode = Transform.ReferenceNode;
					}
					else
					{
						if (Status == trNodeListResult)
						{
							Nodes = Transform.TransformedNodes;
							ReferenceNodes = Transform.ReferenceNodes;
						}
					}
				}
			}
			// A leftover node list is serialized with an empty prefix list and the caller's
			// method.
			if (Nodes != null)
			{
				Result = __Global.TransformNodesToData(Nodes, ReferenceNodes, CanonicalizationMethod, "");
			}
			else
			{
				if (Node != null)
				{
					Result = __Global.TransformNodeToData(Node, ReferenceNode, CanonicalizationMethod);
				}
			}
		}
		finally
		{
			// The optimized chain holds only clones or new instances, never this chain's own
			// transforms.
			object t1 = OptChain;
			SBUtils.__Global.FreeAndNil(ref t1);
			OptChain = (TElXMLTransformChain)t1;
		}
		return Result;
	}
	
	/// <summary>
	/// The public overloads all call the core method; the node and node-list forms pass an empty
	/// byte array.
	/// </summary>
	public byte[] TransformData(byte[] Data, short CanonicalizationMethod)
	{
		byte[] Result = TransformData(Data, (TElXMLDOMNode)null, (TElXMLDOMNodeList)null, (TElXMLDOMNode)null, (TElXMLDOMNode[])null, CanonicalizationMethod);
		return Result;
	}
	
	public byte[] TransformData(TElXMLDOMNode Node, short CanonicalizationMethod)
	{
		byte[] Result = TransformData(SBUtils.__Global.EmptyArray(), Node, (TElXMLDOMNodeList)null, (TElXMLDOMNode)null, (TElXMLDOMNode[])null, CanonicalizationMethod);
		return Result;
	}
	
	public byte[] TransformData(TElXMLDOMNode Node, TElXMLDOMNode ReferenceNode, short CanonicalizationMethod)
	{
		byte[] Result = TransformData(SBUtils.__Global.EmptyArray(), Node, (TElXMLDOMNodeList)null, ReferenceNode, (TElXMLDOMNode[])null, CanonicalizationMethod);
		return Result;
	}
	
	public byte[] TransformData(TElXMLDOMNodeList Nodes, short CanonicalizationMethod)
	{
		byte[] Result = TransformData(SBUtils.__Global.EmptyArray(), (TElXMLDOMNode)null, Nodes, (TElXMLDOMNode)null, (TElXMLDOMNode[])null, CanonicalizationMethod);
		return Result;
	}
	
	public byte[] TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] ReferenceNodes, short CanonicalizationMethod)
	{
		byte[] Result = TransformData(SBUtils.__Global.EmptyArray(), (TElXMLDOMNode)null, Nodes, (TElXMLDOMNode)null, ReferenceNodes, CanonicalizationMethod);
		return Result;
	}
	
	protected int GetCount()
	{
		int Result;
		Result = FTransforms.Count;
		return Result;
	}
	
	/// <summary>
	/// Throws for an index outside 0 to Count-1 instead of returning null.
	/// </summary>
	protected TElXMLTransform GetTransform(int Index)
	{
		TElXMLTransform Result;
		if (Index >= 0 && Index < Count)
		{
			Result = (TElXMLTransform)(FTransforms[Index]);
		}
		else
		{
			throw new EElXMLTransformError(724995, "Index out of bounds ({0}).", Index);
		}
		return Result;
	}
	
	public TElXMLTransformChain(string ANamespaceURI = "") : base()
	{
		FNamespaceURI = ANamespaceURI;
		FTransforms = new ArrayList();
	}

	/// <summary>
	/// Clear frees every transform before the list itself is freed.
	/// </summary>
	public override void Destroy()
	{
		Clear();
		{
			object t1 = FTransforms;
			SBUtils.__Global.FreeAndNil(ref t1);
			FTransforms = (ArrayList)t1;
		}
		SBUtils.__Global.ReleaseString(ref FNamespaceURI);
		base.Destroy();
	}

	/// <summary>
	/// Deep copy: each transform is cloned into the new chain, and the given namespace replaces
	/// this chain's namespace.
	/// </summary>
	public TElXMLTransformChain CloneTransforms(string ANamespaceURI)
	{
		TElXMLTransformChain Result = new TElXMLTransformChain("");
		Result.FNamespaceURI = ANamespaceURI;
		int stop = FTransforms.Count - 1;
		for (int i = 0; i <= stop; i++)
		{
			Result.Add(((TElXMLTransform)FTransforms[i]).Clone());
		}
		return Result;
	}
	
	/// <summary>
	/// A null transform is ignored and gives -1. Otherwise the object itself is stored, and the
	/// chain takes ownership of it.
	/// </summary>
	public int Add(TElXMLTransform Transform)
	{
		int Result;
		if (Transform != null)
		{
			Result = FTransforms.Add(Transform);
		}
		else
		{
			Result = -1;
		}
		return Result;
	}
	
	/// <summary>
	/// An invalid code throws from the constructor before anything is added.
	/// </summary>
	public int AddCanonicalizationTransform(short AMethod)
	{
		int Result = FTransforms.Add(new TElXMLC14NTransform(AMethod));
		return Result;
	}
	
	public int AddEnvelopedSignatureTransform()
	{
		int Result = FTransforms.Add(new TElXMLEnvelopedSignatureTransform());
		return Result;
	}
	
	/// <summary>
	/// Null is silently ignored. An index outside 0 to Count makes ArrayList.Insert throw.
	/// </summary>
	public void Insert(int Index, TElXMLTransform Transform)
	{
		if (Transform != null)
		{
			FTransforms.Insert(Index, Transform);
		}
	}
	
	/// <summary>
	/// Frees the transform and then removes its slot.
	/// </summary>
	public void Delete(int Index)
	{
		if (Index >= 0 && Index < Count)
		{
			((TElXMLTransform)FTransforms[Index]).Free();
			FTransforms.RemoveAt(Index);
		}
		else
		{
			throw new EElXMLTransformError(724995, "Index out of bounds ({0}).", Index);
		}
	}
	
	/// <summary>
	/// Frees each transform and nulls its slot before emptying the list.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		int stop = FTransforms.Count - 1;
		for (int i = 0; i <= stop; i++)
		{
			((TElXMLTransform)FTransforms[i]).Free();
			FTransforms[i] = null;
		}
		FTransforms.Clear();
	}
	
	public int IndexOf(TElXMLTransform Transform)
	{
		int Result = FTransforms.IndexOf(Transform);
		return Result;
	}
	
	public bool IsEmpty()
	{
		bool Result = FTransforms.Count == 0;
		return Result;
	}
	
	/// <summary>
	/// Transforms already in the chain are kept, and the loaded ones are appended after them. Only
	/// the element's local name is checked, not its namespace. An unknown Algorithm becomes a
	/// TElXMLUnsupportedTransform. Each transform is added before its own LoadFromXML runs, so one
	/// that throws is still owned by the chain.
	/// </summary>
	public override void LoadFromXML(TElXMLDOMElement Element)
	{
		if (Element == null)
		{
			throw new EElXMLTransformError(725003, "No XML element available.");
		}
		if (Element.LocalName != "Transforms")
		{
			throw new EElXMLTransformError(725009, "Invalid XML element.");
		}
		FXMLElement = Element;
		TElXMLDOMNode ChildNode = Element.FirstChild;
		while (ChildNode != null)
		{
			if (ChildNode.NodeType == xeElement && ChildNode.LocalName == "Transform")
			{
				TElXMLDOMElement TransformElement = ((TElXMLDOMElement)ChildNode);
				TElXMLTransform TransformTemplate = __Global.FindTransform(TransformElement["Algorithm"]);
				TElXMLTransform Transform;
				if (TransformTemplate != null)
				{
					Transform = TransformTemplate.CreateInstance();
				}
				else
				{
					Transform = new TElXMLUnsupportedTransform();
				}
				Add(Transform);
				Transform.LoadFromXML(TransformElement);
			}
			else
			{
				if (ChildNode.NodeType != xeText && ChildNode.NodeType != xeComment)
				{
					throw new EElXMLTransformError(725009, "Invalid XML element.");
				}
			}
			ChildNode = ChildNode.NextSibling;
		}
	}
	
	/// <summary>
	/// Throws without a document. The namespace falls back to XML-DSig when FNamespaceURI is empty,
	/// and the new element is recorded as FXMLElement.
	/// </summary>
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLTransform Transform;
		TElXMLDOMElement Result;
		if (Document == null)
		{
			throw new EElXMLTransformError(725002, "No XML document available.");
		}
		string buf1 = FNamespaceURI;
		int buf2 = (buf1 != null) ? buf1.Length : 0;
		if (buf2 > 0)
		{
			Result = Document.CreateElementNS(FNamespaceURI, "Transforms");
		}
		else
		{
			Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Transforms");
		}
		FXMLElement = Result;
		int stop = Count - 1;
		for (int i = 0; i <= stop; i++)
		{
			Transform = (TElXMLTransform)FTransforms[i];
			TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)Transform, Document);
		}
		return Result;
	}
	
	public int Count 
	{
		get
		{
			int result;
			result = GetCount(); 
			return result;
		}
	}
	
	/// <summary>
	/// Gives the indexer the name Transforms as seen from other .NET languages.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Transforms")]
	public TElXMLTransform this[int Index]
	{
		get
		{
			TElXMLTransform result;
			result = GetTransform(Index); 
			return result;
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public TElXMLTransform get_TransformsDefault(int Index)
	{
		return GetTransform(Index);
	}

	/// <summary>
	/// Null transforms are dropped. A step that cannot concatenate, or that arrives while the
	/// result is empty, is cloned and appended. Otherwise the last result step first tries to
	/// absorb it. If that fails, a clone tries to absorb the last step with ReverseOrder true; on
	/// success the clone replaces it and the old one is freed, and if that also fails the clone is
	/// appended.
	/// </summary>
	private static void AddOptimizedTransform(TElXMLTransformChain Res, TElXMLTransform Transform)
	{
		if (Transform is TElXMLNullTransform)
		{
			return;
		}
		int TransformCount = Res.Count;
		if (!TElSet.op_In((object)xfpCanConcat, Transform.FTransformProperties) || TransformCount <= 0)
		{
			Res.Add(Transform.Clone());
		}
		else
		{
			if (((TElXMLTransform)Res.FTransforms[TransformCount - 1]).ConcatTransforms(Transform, false))
			{
				return;
			}
			TElXMLTransform NewTransform = Transform.Clone();
			if (NewTransform.ConcatTransforms((TElXMLTransform)Res.FTransforms[TransformCount - 1], true))
			{
				TElXMLTransform OldTransform = (TElXMLTransform)Res.FTransforms[TransformCount - 1];
				Res.FTransforms[TransformCount - 1] = NewTransform;
				object t1 = OldTransform;
				SBUtils.__Global.FreeAndNil(ref t1);
				OldTransform = (TElXMLTransform)t1;
			}
			else
			{
				Res.Add(NewTransform);
			}
		}
	}
}
}
