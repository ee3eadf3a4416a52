/*
 * Represents one XML canonicalization step in a transform chain. It stores the canonicalization
 * flavour as one of the xcm codes, plus a namespace prefix list that only the exclusive flavours
 * use. SetCanonicalizationMethod keeps the algorithm URI in step with the code, and LoadFromXML
 * and SaveToXML map between that URI and a Transform element that may have an InclusiveNamespaces
 * child. The TransformData overloads turn bytes, a node or a node list into canonical UTF-8 bytes
 * held in FTransformedData. ConcatTransforms lets the chain optimizer fold neighbouring
 * canonicalization steps into a single instance.
 */
using System;

using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;

namespace SBXMLTransform
{
public class TElXMLC14NTransform : TElXMLTransform
{
	/// <summary>
	/// Holds one of the xcm codes below. SetCanonicalizationMethod rejects xcmNone, but Clone,
	/// ConcatTransforms and Clear assign this field directly, without that check.
	/// </summary>
	protected internal short FCanonicalizationMethod;
	/// <summary>
	/// Space-separated list of prefixes, since ConcatTransforms joins lists with a single space. It
	/// only has meaning for xcmExclCanon and xcmExclCanonComment; SetCanonicalizationMethod blanks
	/// it for any other method.
	/// </summary>
	protected internal string FInclNSPrefixList;
	/// <summary>
	/// Prefix given to the InclusiveNamespaces element that SaveToXML writes; both constructors set
	/// it to "ec".
	/// </summary>
	protected internal string FExclCanonPrefix;

	private const short xcmNone = 0;
	private const short xcmCanon = 1;
	private const short xcmCanonComment = 2;
	private const short xcmExclCanon = 3;
	private const short xcmExclCanonComment = 4;
	private const short xcmMinCanon = 5;
	private const short xcmCanon_v1_1 = 6;
	private const short xcmCanonComment_v1_1 = 7;

	/// <summary>
	/// Flags placed in FTransformProperties. The chain optimizer checks them to decide which steps
	/// may be merged and where node sets can be passed on.
	/// </summary>
	private const short xfpCanConcat = 1;
	private const short xfpSupportsNodeSetClass = 2;

	/// <summary>
	/// Status that TransformData returns when its output is bytes in FTransformedData.
	/// </summary>
	private const short trSuccess = 1;

	/// <summary>
	/// DOM node type codes that LoadFromXML uses to tell child elements from text and comments.
	/// </summary>
	private const short xeElement = 1;
	private const short xeText = 3;
	private const short xeComment = 8;

	/// <summary>
	/// Copies the URI, source element, method, prefix list and exclusive prefix into a new
	/// instance. The fields are assigned directly, so the copy does not go through
	/// SetCanonicalizationMethod and its URI is not recomputed.
	/// </summary>
	protected internal override TElXMLTransform Clone()
	{
		TElXMLTransform Result;
		Result = new TElXMLC14NTransform();
		Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
		Result.XMLElement = FXMLElement;
		((TElXMLC14NTransform)Result).FCanonicalizationMethod = FCanonicalizationMethod;
		((TElXMLC14NTransform)Result).FInclNSPrefixList = FInclNSPrefixList;
		((TElXMLC14NTransform)Result).FExclCanonPrefix = FExclCanonPrefix;
		return Result;
	}
	
	/// <summary>
	/// Tries to absorb Transform into this instance so that one canonicalization replaces two, and
	/// returns true if it did. Only this instance changes, and FTransformAlgorithmURI is left as it
	/// was. Example: xcmCanon followed by xcmCanonComment becomes xcmCanonComment. Two steps of the
	/// same exclusive kind join their lists, so "a" and "b" become "a b".
	/// </summary>
	protected internal override bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
	{
		bool Result = false;
		if (!(Transform is TElXMLC14NTransform))
		{
			return Result;
		}
		// An incoming plain xcmCanon step always merges. It overwrites this instance's method,
		// whatever that was, and drops its prefix list.
		if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmCanon)
		{
			FCanonicalizationMethod = xcmCanon;
			FInclNSPrefixList = "";
			Result = true;
			return Result;
		}
		switch (FCanonicalizationMethod)
		{
			// An unset instance adopts the other step's method and list as they are.
			case xcmNone:
				FCanonicalizationMethod = ((TElXMLC14NTransform)Transform).FCanonicalizationMethod;
				FInclNSPrefixList = ((TElXMLC14NTransform)Transform).FInclNSPrefixList;
				Result = true;
				break;
			case xcmCanon:
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmCanonComment)
				{
					FCanonicalizationMethod = xcmCanonComment;
					FInclNSPrefixList = "";
					Result = true;
				}
				break;
			case xcmCanonComment:
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmCanonComment)
				{
					FInclNSPrefixList = "";
					Result = true;
				}
				break;
			case xcmExclCanon:
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmExclCanon)
				{
					Result = true;
					if (!string.IsNullOrEmpty(((TElXMLC14NTransform)Transform).FInclNSPrefixList))
					{
						FInclNSPrefixList = FInclNSPrefixList + " " + ((TElXMLC14NTransform)Transform).FInclNSPrefixList;
					}
				}
				break;
			case xcmExclCanonComment:
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmExclCanonComment)
				{
					Result = true;
					if (!string.IsNullOrEmpty(((TElXMLC14NTransform)Transform).FInclNSPrefixList))
					{
						FInclNSPrefixList = FInclNSPrefixList + " " + ((TElXMLC14NTransform)Transform).FInclNSPrefixList;
					}
				}
				break;
			// Minimal canonicalization gives way to any other set method, and always reports a
			// merge, even when the other step is xcmNone.
			case xcmMinCanon:
				Result = true;
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod != xcmNone)
				{
					FCanonicalizationMethod = ((TElXMLC14NTransform)Transform).FCanonicalizationMethod;
					FInclNSPrefixList = ((TElXMLC14NTransform)Transform).FInclNSPrefixList;
				}
				break;
			case xcmCanon_v1_1:
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmCanonComment_v1_1)
				{
					FCanonicalizationMethod = xcmCanonComment_v1_1;
					FInclNSPrefixList = "";
					Result = true;
				}
				break;
			case xcmCanonComment_v1_1:
				if (((TElXMLC14NTransform)Transform).FCanonicalizationMethod == xcmCanonComment_v1_1)
				{
					FInclNSPrefixList = "";
					Result = true;
				}
				break;
		}
		return Result;
	}
	
	/// <summary>
	/// Stores the code first and then picks the matching URI. A code outside the seven known values
	/// reaches the default branch and throws, but only after FCanonicalizationMethod, and possibly
	/// the prefix list, have already been overwritten.
	/// </summary>
	protected internal void SetCanonicalizationMethod(short Value)
	{
		if (Value == xcmNone)
		{
			throw new EElXMLTransformError(725057, "Bad canonicalization method.");
		}
		FCanonicalizationMethod = Value;
		if (CanonicalizationMethod != xcmExclCanon && CanonicalizationMethod != xcmExclCanonComment)
		{
			FInclNSPrefixList = "";
		}
		switch (CanonicalizationMethod)
		{
			case xcmCanon:
				FTransformAlgorithmURI = SBXMLDefs.__Global.xmlCanonicalization.DefaultVersion;
				break;
			case xcmCanonComment:
				FTransformAlgorithmURI = SBXMLDefs.__Global.xmlCanonicalizationWithComments.DefaultVersion;
				break;
			case xcmCanon_v1_1:
				FTransformAlgorithmURI = SBXMLDefs.__Global.xmlCanonicalization_v1_1.DefaultVersion;
				break;
			case xcmCanonComment_v1_1:
				FTransformAlgorithmURI = SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.DefaultVersion;
				break;
			case xcmExclCanon:
				FTransformAlgorithmURI = SBXMLDefs.__Global.xmlCanonicalizationExcl.DefaultVersion;
				break;
			case xcmExclCanonComment:
				FTransformAlgorithmURI = SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.DefaultVersion;
				break;
			case xcmMinCanon:
				FTransformAlgorithmURI = "http://www.w3.org/2000/09/xmldsig#minimal";
				break;
			default:
				throw new EElXMLTransformError(725057, "Bad canonicalization method.");
		}
	}
	
	/// <summary>
	/// Only accepted while the method is exclusive, so callers must set CanonicalizationMethod
	/// before the list. Otherwise it throws and the list stays as it was.
	/// </summary>
	protected internal void SetInclusiveNamespacesPrefixList(string Value)
	{
		if (CanonicalizationMethod == xcmExclCanon || CanonicalizationMethod == xcmExclCanonComment)
		{
			FInclNSPrefixList = Value;
		}
		else
		{
			throw new EElXMLTransformError(724996, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
		}
	}
	
	/// <summary>
	/// Marks the transform as concatenable and node-set capable, then selects xcmCanon, which also
	/// sets the URI. The prefix list is assigned after that call, so it ends as EmptyXMLString.
	/// </summary>
	public TElXMLC14NTransform() : base()
	{
		FTransformProperties = new TElSet(new object[] { xfpCanConcat, xfpSupportsNodeSetClass });
		SetCanonicalizationMethod(xcmCanon);
		FInclNSPrefixList = SBXMLDefs.__Global.EmptyXMLString;
		FExclCanonPrefix = "ec";
	}
	
	/// <summary>
	/// Same as the default constructor, but with the caller's code; xcmNone or an unknown code
	/// makes the constructor throw.
	/// </summary>
	public TElXMLC14NTransform(short AMethod) : base()
	{
		FTransformProperties = new TElSet(new object[] { xfpCanConcat, xfpSupportsNodeSetClass });
		SetCanonicalizationMethod(AMethod);
		FInclNSPrefixList = SBXMLDefs.__Global.EmptyXMLString;
		FExclCanonPrefix = "ec";
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FInclNSPrefixList);
		SBUtils.__Global.ReleaseString(ref FExclCanonPrefix);
		base.Destroy();
	}

	/// <summary>
	/// Plain canonicalization is the default, which matches what the parameterless constructor
	/// selects.
	/// </summary>
	public override string GetDefaultTransformAlgorithmURI()
	{
		string Result = SBXMLDefs.__Global.xmlCanonicalization.DefaultVersion;
		return Result;
	}

	/// <summary>
	/// The six canonicalization URIs are matched through IsEqual; the minimal URI is matched by
	/// exact string comparison.
	/// </summary>
	public override bool IsTransformAlgorithmSupported(string Algorithm)
	{
		bool Result = SBXMLDefs.__Global.xmlCanonicalization.IsEqual(Algorithm) || SBXMLDefs.__Global.xmlCanonicalizationWithComments.IsEqual(Algorithm) || SBXMLDefs.__Global.xmlCanonicalization_v1_1.IsEqual(Algorithm) || SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.IsEqual(Algorithm) || SBXMLDefs.__Global.xmlCanonicalizationExcl.IsEqual(Algorithm) || SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.IsEqual(Algorithm) || "http://www.w3.org/2000/09/xmldsig#minimal" == Algorithm;
		return Result;
	}

	/// <summary>
	/// Creates a fresh default instance; the chain's LoadFromXML calls this on a found template and
	/// then loads the instance.
	/// </summary>
	public override TElXMLTransform CreateInstance()
	{
		TElXMLTransform Result = new TElXMLC14NTransform();
		return Result;
	}

	/// <summary>
	/// Resets the method to xcmCanon and empties the list by assigning the fields directly, so
	/// FTransformAlgorithmURI is left as it was.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		FCanonicalizationMethod = xcmCanon;
		FInclNSPrefixList = SBXMLDefs.__Global.EmptyXMLString;
	}

	/// <summary>
	/// Calls Clear first, so every load starts from the defaults. Assigning CanonicalizationMethod
	/// replaces FTransformAlgorithmURI with the DefaultVersion of the matching family. The
	/// non-exclusive methods return early, without storing Element in FXMLElement and without
	/// reading its children.
	/// </summary>
	public override void LoadFromXML(TElXMLDOMElement Element)
	{
		Clear();
		if (Element == null)
		{
			throw new EElXMLTransformError(725003, "No XML element available.");
		}
		FTransformAlgorithmURI = Element["Algorithm"];
		if (SBXMLDefs.__Global.xmlCanonicalization.IsEqual(FTransformAlgorithmURI))
		{
			CanonicalizationMethod = xcmCanon;
			return ;
		}
		if (SBXMLDefs.__Global.xmlCanonicalizationWithComments.IsEqual(FTransformAlgorithmURI))
		{
			CanonicalizationMethod = xcmCanonComment;
			return ;
		}
		if (SBXMLDefs.__Global.xmlCanonicalization_v1_1.IsEqual(FTransformAlgorithmURI))
		{
			CanonicalizationMethod = xcmCanon_v1_1;
			return ;
		}
		if (SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.IsEqual(FTransformAlgorithmURI))
		{
			CanonicalizationMethod = xcmCanonComment_v1_1;
			return ;
		}
		if ("http://www.w3.org/2000/09/xmldsig#minimal" == FTransformAlgorithmURI)
		{
			CanonicalizationMethod = xcmMinCanon;
			return ;
		}
		if (SBXMLDefs.__Global.xmlCanonicalizationExcl.IsEqual(FTransformAlgorithmURI))
		{
			CanonicalizationMethod = xcmExclCanon;
		}
		else
		{
			if (SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.IsEqual(FTransformAlgorithmURI))
			{
				CanonicalizationMethod = xcmExclCanonComment;
			}
			else
			{
				throw new EElXMLTransformError(725508, "Bad transform algorithm.");
			}
		}
		// Only exclusive methods get this far, and the method must already be set because the
		// prefix-list setter throws otherwise. If several InclusiveNamespaces children appear, the
		// last one wins. Text and comment nodes are skipped, and any other node throws.
		FXMLElement = Element;
		TElXMLDOMNode ChildNode = Element.FirstChild;
		while (ChildNode != null)
		{
			if (ChildNode.NodeType == xeElement && ChildNode.LocalName == "InclusiveNamespaces" && ChildNode.NamespaceURI == "http://www.w3.org/2001/10/xml-exc-c14n#")
			{
				InclusiveNamespacesPrefixList = ((TElXMLDOMElement)ChildNode)["PrefixList"];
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
	/// The base class writes the Transform element. An InclusiveNamespaces child is added only for
	/// exclusive methods with a non-empty list. The method returns the Transform element, not that
	/// child.
	/// </summary>
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement Result;
		TElXMLDOMElement Transform = base.SaveToXML(Document, Formatter);
		bool LSaveInclNSPrefixList;
		if (CanonicalizationMethod == xcmExclCanon || CanonicalizationMethod == xcmExclCanonComment)
		{
			string buf1 = InclusiveNamespacesPrefixList;
			int buf2 = (buf1 != null) ? buf1.Length : 0;
			LSaveInclNSPrefixList = buf2 > 0;
		}
		else
		{
			LSaveInclNSPrefixList = false;
		}
		if (LSaveInclNSPrefixList)
		{
			Result = Document.CreateElementNS("http://www.w3.org/2001/10/xml-exc-c14n#", "InclusiveNamespaces");
			SBXMLUtils.__Global.AddPrefixes(Result, FExclCanonPrefix, "http://www.w3.org/2001/10/xml-exc-c14n#");
			Result["PrefixList"] = InclusiveNamespacesPrefixList;
			TElXMLCustomFormatter.AppendElement(Formatter, Transform, Result);
		}
		return Transform;
	}
	
	/// <summary>
	/// Parses the bytes into a document, canonicalizes its root element through the node overload,
	/// and frees the document in the finally block. DefaultExceptionHandler decides whether an
	/// error is rethrown as it is or wrapped together with its message.
	/// </summary>
	public override short TransformData(byte[] Data)
	{
		short Result;
		ClearData();
		try
		{
			TElXMLDOMDocument Doc = __Global.LoadDocumentFromData(Data);
			try
			{
				Result = TransformData((TElXMLDOMNode)Doc.DocumentElement, (TElXMLDOMNode)null);
			}
			finally
			{
				object t1 = Doc;
				SBUtils.__Global.FreeAndNil(ref t1);
				Doc = (TElXMLDOMDocument)t1;
			}
		}
		catch (Exception E)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
			{
				throw;
			}
			else
			{
				throw new EElXMLTransformError(725514, "Cann't apply {0} transform to binary data. ({1})", "C14N", E.Message);
			}
		}
		return Result;
	}
	
	public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
	{
		string xmldata;
		short Result;
		ClearData();
		Result = trSuccess;
		if (Node == null)
		{
			return Result;
		}
		if (CanonicalizationMethod != xcmExclCanon && CanonicalizationMethod != xcmExclCanonComment)
		{
			if (Node is TElXMLDOMElement)
			{
				xmldata = ((TElXMLDOMElement)Node).GetOuterXMLCanonical(CanonicalizationMethod, Reference);
			}
			else
			{
				xmldata = Node.GetOuterXMLCanonical(CanonicalizationMethod);
			}
		}
		else
		{
			xmldata = Node.GetOuterXMLCanonical(CanonicalizationMethod, InclusiveNamespacesPrefixList);
		}
		try
		{
			FTransformedData = SBStrUtils.__Global.StrToUTF8(xmldata);
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref xmldata);
		}
		return Result;
	}
	
	/// <summary>
	/// A null list returns trSuccess with empty data; otherwise the shared helper serializes every
	/// node with the current method and prefix list.
	/// </summary>
	public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
	{
		short Result;
		ClearData();
		Result = trSuccess;
		if (Nodes == null)
		{
			return Result;
		}
		FTransformedData = __Global.TransformNodesToData(Nodes, Reference, CanonicalizationMethod, InclusiveNamespacesPrefixList);
		return Result;
	}
	
	/// <summary>
	/// The setter goes through SetCanonicalizationMethod, so the URI and the prefix list stay
	/// consistent with the code.
	/// </summary>
	public short CanonicalizationMethod 
	{
		get
		{
			short Result;
			Result = FCanonicalizationMethod;
			return Result;
		}
		set
		{
			SetCanonicalizationMethod(value);
		}
	}
	
	/// <summary>
	/// Plain field access with no validation; SaveToXML reads this value.
	/// </summary>
	public string ExclusiveCanonicalizationPrefix 
	{
		get
		{
			string Result;
			Result = FExclCanonPrefix;
			return Result;
		}
		set
		{
			FExclCanonPrefix = value;
		}
	}
	
	/// <summary>
	/// The setter throws unless the method is exclusive.
	/// </summary>
	public string InclusiveNamespacesPrefixList 
	{
		get
		{
			string Result;
			Result = FInclNSPrefixList;
			return Result;
		}
		set
		{
			SetInclusiveNamespacesPrefixList(value);
		}
	}
	

	/// <summary>
	/// Singleton factory that reports this type and builds instances, with an overload that takes a
	/// method code.
	/// </summary>
	public new class MetaClass : TElXMLTransform.MetaClass
	{
		public static readonly MetaClass Instance;
		public override System.Type ActualType()
		{
			return typeof(TElXMLC14NTransform);
		}
		protected MetaClass() : base()
		{
		}
		public override object @new()
		{
			return new TElXMLC14NTransform();
		}
		public object @new(short AMethod)
		{
			return new TElXMLC14NTransform(AMethod);
		}
		static MetaClass()
		{
			Instance = new MetaClass();
		}

	}
	public override TElXMLTransform.MetaClass GetMetaClass()
	{
		return TElXMLC14NTransform.MetaClass.Instance;
	}
}
}
