using System;
using SBXMLTransform;

namespace SBXMLTransform
{
	/// <summary>
	/// Implements the enveloped-signature transform. It copies an element tree but leaves out
	/// signature elements. In strict mode it leaves out only the signature that encloses this
	/// transform's own XML element, or one whose SignatureValue content matches it. In non-strict
	/// mode it leaves out every recognised signature element.
	/// </summary>
	public class TElXMLEnvelopedSignatureTransform : TElXMLTransform
	{
		/// <summary>
		/// Chosen per instance. The constructor seeds it from the process-wide default, so changing
		/// that default later does not affect instances that already exist.
		/// </summary>
		protected internal bool FStrictMode;
		/// <summary>
		/// The copy shares the same XML element reference through the XMLElement setter and carries
		/// over the strict-mode flag, so it filters the same signature as the source.
		/// </summary>
		protected internal override TElXMLTransform Clone()
		{
			TElXMLTransform Result = new TElXMLEnvelopedSignatureTransform();
			Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
			Result.XMLElement = FXMLElement;

			((TElXMLEnvelopedSignatureTransform)Result).FStrictMode = FStrictMode;

			return Result;
		}

		/// <summary>
		/// Reports a match only when the other transform is also an enveloped-signature transform;
		/// ReverseOrder plays no part in the answer.
		/// </summary>
		protected internal override bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
		{
			bool Result = Transform is TElXMLEnvelopedSignatureTransform;
			return Result;
		}

		public TElXMLEnvelopedSignatureTransform() : base()
		{
			FTransformProperties = new SBBaseClasses.TElSet((short)1, (short)2);
			// Reads the shared default at construction time; SetDefaultStrictMode afterwards
			// changes only instances created later.
			FStrictMode = __Global.DefaultEnvelopedSignatureTransformStrictMode;
		}

		public override string GetDefaultTransformAlgorithmURI()
		{
			string Result = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
			return Result;
		}

		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool Result = Algorithm == "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
			return Result;
		}

		public override TElXMLTransform CreateInstance()
		{
			TElXMLTransform Result = new TElXMLEnvelopedSignatureTransform();
			return Result;
		}
		/// <summary>
		/// Static accessors over the single global default; both route through the metaclass
		/// singleton, whose argument the I-suffixed helpers do not use.
		/// </summary>
		public static bool GetDefaultStrictMode()
		{
			return GetDefaultStrictModeI(TElXMLEnvelopedSignatureTransform.MetaClass.Instance);
		}
		public static void SetDefaultStrictMode(bool Value)
		{
			SetDefaultStrictModeI(TElXMLEnvelopedSignatureTransform.MetaClass.Instance, Value);
		}
		public bool StrictMode
		{
			get { return FStrictMode; }
			set { FStrictMode = value; }
		}

        /// <summary>
        /// Parses the bytes into a document and transforms its root element. Any previously loaded
        /// document is freed first, so only one parsed copy is held at a time.
        /// </summary>
        public override short TransformData(byte[] Data)
        {
            ClearData();
            try
            {
				object self0 = FLoadedDocument;
				SBUtils.__Global.FreeAndNil(ref self0);
				FLoadedDocument = (SBXMLCore.TElXMLDOMDocument)self0;
                // The parsed document is kept in FLoadedDocument because the transformed nodes
                // produced below are cloned from it and belong to it.
                FLoadedDocument = __Global.LoadDocumentFromData(Data);
                // A null reference is passed, so when the root's parent has node type 9 the node
                // overload switches to transforming the parent's whole child list.
                return TransformData(FLoadedDocument.DocumentElement, null);
            }
            catch (Exception Except)
            {
                // If the shared handler claims the exception, the original is rethrown unchanged.
                // Otherwise it is wrapped in a transform error that carries the inner message.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(Except, ""))
                    throw;

                throw new SBXMLDefs.EElXMLTransformError(725514, "Cann't apply {0} transform to binary data. ({1})", "Enveloped Signature", Except.Message);
            }
        }

        /// <summary>
        /// Single-node form. It returns 2 whether or not a node is given, and on a null node it
        /// leaves the data cleared with nothing transformed.
        /// </summary>
        public override short TransformData(SBXMLCore.TElXMLDOMNode Node, SBXMLCore.TElXMLDOMNode Reference)
        {
            ClearData();
            short Result = 2;
            if (Node == null)
                return Result;

            // With no explicit reference, a node sitting directly under a type-9 parent is handled
            // as a list, so siblings such as comments or processing instructions at that level go
            // through the list path too.
            if ((Reference == null) && (Node.ParentNode != null) && (Node.ParentNode.NodeType == 9))
            {
                Result = TransformData(Node.ParentNode.ChildNodes, null);
            }
            else
            {
                // Here only the one node is filtered. Its reference falls back to its parent when
                // the caller supplies none.
                FTransformedNode = TransformNode(Node);
                if (Reference != null)
                    FReferenceNode = Reference;
                else
                    FReferenceNode = Node.ParentNode;
            }

            return Result;
        }

        /// <summary>
        /// List form. It returns 4, and a null or empty list leaves the data cleared.
        /// </summary>
        public override short TransformData(SBXMLCore.TElXMLDOMNodeList Nodes, SBXMLCore.TElXMLDOMNode[] Reference)
        {
            ClearData();
            short Result = 4;
            if ((Nodes == null) || (Nodes.GetFirstNode() == null))
                return Result;

            // Transformed copies are collected under a throwaway element named with a single
            // space. The XPath transform deletes elements with exactly that name when it meets
            // them in a node set.
            SBXMLCore.TElXMLDOMNode Element = Nodes.GetFirstNode().OwnerDocument.CreateElement(" ");
            FTransformedNodes = new SBXMLCore.TElXMLDOMNodeList(Element, true);
            // The array is sized to the input count, and i advances for every input node. Entries
            // stay aligned with Nodes, not with the appended children, and slots for nodes that
            // produced nothing stay null.
            FReferenceNodes = new SBXMLCore.TElXMLDOMNode[Nodes.Length];
            int i = 0;
            SBXMLCore.TElXMLDOMNode Node = Nodes.GetFirstNode();

            while (Node != null)
            {
                SBXMLCore.TElXMLDOMNode TransformedNode = TransformNode(Node);
                if (TransformedNode != null)
                {
                    Element.AppendChild(TransformedNode);
                    // When a reference array is given it must be at least as long as Nodes,
                    // because it is indexed by the same i. Otherwise each node's parent serves as
                    // its reference.
                    if ((Reference != null ? Reference.Length : 0) > 0)
                        FReferenceNodes[i] = Reference[i];
                    else
                        FReferenceNodes[i] = Node.ParentNode;
                }
                Node = Nodes.GetNextNode(Node);
                i++;
            }

            return Result;
        }

        /// <summary>
        /// Returns a deep clone when the subtree holds nothing to remove, and a filtered copy
        /// otherwise. The input tree itself is never altered here. A null result means the node
        /// itself was a removable signature.
        /// </summary>
        public SBXMLCore.TElXMLDOMNode TransformNode(SBXMLCore.TElXMLDOMNode Node)
        {
            SBXMLCore.TElXMLDOMNode Result;
            if (Node == null)
            {
                Result = null;
                return Result;
            }

            // The cheap pre-scan avoids rebuilding large trees element by element when there is no
            // signature to strip.
            if ((!(Node is SBXMLCore.TElXMLDOMElement)) || (!EnvelopeInnerSignatureFilter((Node as SBXMLCore.TElXMLDOMElement))))
            {
                Result = Node.CloneNode(true);
            }
            else
            {
                Result = RemoveInnerSignatures((Node as SBXMLCore.TElXMLDOMElement));
            }

            return Result;
        }

        public override TElXMLTransform.MetaClass GetMetaClass()
        {
            return TElXMLEnvelopedSignatureTransform.MetaClass.Instance;
        }

        /// <summary>
        /// Both I-suffixed helpers read or write one global flag, so every caller in the process
        /// sees the same default regardless of the metaclass passed.
        /// </summary>
        public static bool GetDefaultStrictModeI(TElXMLEnvelopedSignatureTransform.MetaClass _CLPARAM)
        {
			bool Result = __Global.DefaultEnvelopedSignatureTransformStrictMode;
            return Result;
        }

        public static void SetDefaultStrictModeI(TElXMLEnvelopedSignatureTransform.MetaClass _CLPARAM, bool Value)
        {
			__Global.DefaultEnvelopedSignatureTransformStrictMode = Value;
        }

        /// <summary>
        /// Matches an element node that is either Signature in the XML-DSig namespace or
        /// AuthSignature in the H003 namespace or in any namespace beginning with "urn:org:ebics:".
        /// Because of that prefix test, the H004 and H005 checks are already covered by it. Null
        /// gives false.
        /// </summary>
        public bool IsEnvelopedSignatureElement(SBXMLCore.TElXMLDOMNode T)
        {
            bool Result = false;
            if (T == null)
                return Result;

            Result = (T.NodeType == SBXMLDefs.__Global.ELEMENT_NODE) &&
								(((T.LocalName == "Signature") &&
								(T.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")) ||
								((T.LocalName == "AuthSignature") &&
									((T.NamespaceURI == "http://www.ebics.org/H003") ||
									 (T.NamespaceURI == "urn:org:ebics:H004") ||
									 (T.NamespaceURI == "urn:org:ebics:H005") ||
									 (SBStrUtils.__Global.StringStartsWith(T.NamespaceURI, "urn:org:ebics:")))));

            return Result;
        }

        /// <summary>
        /// Looks only at direct children and returns the first SignatureValue element in the
        /// XML-DSig namespace, or null when there is none. Element must not be null.
        /// </summary>
        public SBXMLCore.TElXMLDOMElement FindSignatureValue(SBXMLCore.TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMElement Result = null;
            SBXMLCore.TElXMLDOMNode N;
            for (N = Element.FirstChild; N != null; N = N.NextSibling)
            {
                if ((!((N.LocalName == "SignatureValue") && (N.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#"))) ||
                    (N.NodeType != SBXMLDefs.__Global.ELEMENT_NODE))
                    continue;

                Result = N as SBXMLCore.TElXMLDOMElement;
                return Result;
            }

            return Result;
        }

        /// <summary>
        /// Walks from this transform's XML element up through its ancestors and stops at the first
        /// signature element found. The result is true if that ancestor is Element itself, or if
        /// both have a SignatureValue child with identical inner XML. It is false if no ancestor
        /// qualifies, including when FXMLElement is null.
        /// </summary>
        public bool EnvelopedSignatureFilter(SBXMLCore.TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode N;
            bool Result = false;
            for (N = FXMLElement; N != null; N = N.ParentNode)
            {
                if (IsEnvelopedSignatureElement(N))
                {
                    if (Element == N)
                        Result = true;
                    else
                    {
                        // The content comparison recognises the enveloping signature even when
                        // Element belongs to a cloned or re-parsed tree, where reference equality
                        // with the ancestor fails.
                        SBXMLCore.TElXMLDOMElement sv1 = FindSignatureValue(Element);
                        SBXMLCore.TElXMLDOMElement sv1s = (N as SBXMLCore.TElXMLDOMElement);
                        SBXMLCore.TElXMLDOMElement sv2 = FindSignatureValue(sv1s);
                        // Both values must be present. Two signatures that lack SignatureValue
                        // never match, even though null equals null.
                        if ((sv1 != null) && (sv2 != null) && (sv1.InnerXML == sv2.InnerXML))
                            Result = true;
                    }
                    // Only the nearest enclosing signature is considered; outer signatures further
                    // up are never compared.
                    return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Depth-first search that answers whether Element or any descendant would be removed by
        /// RemoveInnerSignatures. It uses the same strict-mode test and stops at the first hit.
        /// </summary>
        public bool EnvelopeInnerSignatureFilter(SBXMLCore.TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode N;
            bool Result = false;
            if (Element == null)
                return Result;


            if (IsEnvelopedSignatureElement(Element))
            {
                // A signature element that does not qualify under strict mode is not searched
                // further here, so a qualifying signature nested inside it does not make the
                // result true.
                if (FStrictMode)
                    Result = EnvelopedSignatureFilter(Element);
                else
                    Result = true;
                return Result;
            }
            else
            {
                N = Element.FirstChild;
                // The !Result condition stops the sibling scan as soon as one subtree reports a
                // removable signature.
                while ((N != null) && (!Result))
                {
                    if (N is SBXMLCore.TElXMLDOMElement)
                        Result = EnvelopeInnerSignatureFilter((N as SBXMLCore.TElXMLDOMElement));
                    N = N.NextSibling;
                }
            }
            return Result;
        }

        /// <summary>
        /// Builds a copy of Element with removable signature subtrees dropped, and returns null
        /// when Element itself is dropped. Element children are filtered recursively, while text,
        /// comments and other nodes are deep-cloned as they are. For example, with strict mode off,
        /// &lt;a&gt;&lt;ds:Signature/&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt; becomes
        /// &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;.
        /// </summary>
        public SBXMLCore.TElXMLDOMElement RemoveInnerSignatures(SBXMLCore.TElXMLDOMElement Element)
        {
            SBXMLCore.TElXMLDOMNode N;
            SBXMLCore.TElXMLDOMElement Temp;
            SBXMLCore.TElXMLDOMElement Result = null;
            if (Element == null)
                return Result;


            if (IsEnvelopedSignatureElement(Element))
            {
                if (FStrictMode)
                {
                    if (EnvelopedSignatureFilter(Element))
                        return Result;
                }
                else
                    return Result;
            }

            // A shallow clone copies the element, without its children, so each child can be
            // filtered before it is appended.
            Result = (Element.CloneNode(false) as SBXMLCore.TElXMLDOMElement);
            N = Element.FirstChild;
            while (N != null)
            {
                if (N is SBXMLCore.TElXMLDOMElement)
                {
                    // A null Temp means the child was a removable signature, so it is simply
                    // skipped.
                    Temp = RemoveInnerSignatures((N as SBXMLCore.TElXMLDOMElement));
                    if (Temp != null)
                        Result.AppendChild(Temp, true);
                }
                else
                    Result.AppendChild(N.CloneNode(true));
                N = N.NextSibling;
            }
            return Result;
        }

		public new class MetaClass : TElXMLTransform.MetaClass
		{
			public static readonly TElXMLEnvelopedSignatureTransform.MetaClass Instance;

			protected MetaClass()
			{
			}

			/// <summary>
			/// The static constructor creates the single Instance the first time the metaclass is
			/// used; the protected constructor keeps other code from making more.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElXMLEnvelopedSignatureTransform.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLEnvelopedSignatureTransform);
			}

			public override object @new()
			{
				return new TElXMLEnvelopedSignatureTransform();
			}

			/// <summary>
			/// Instance-level forms of the default strict-mode accessors, reaching the same global
			/// flag.
			/// </summary>
			public virtual bool GetDefaultStrictMode()
			{
				return TElXMLEnvelopedSignatureTransform.GetDefaultStrictModeI(this);
			}

			public virtual void SetDefaultStrictMode(bool Value)
			{
				TElXMLEnvelopedSignatureTransform.SetDefaultStrictModeI(this, Value);
			}
		}
	}

	/// <summary>
	/// Implements the Base64 transform. Bytes are decoded from Base64, or encoded to Base64 when
	/// OldMode is set. Node input is first reduced to text, or in old mode serialised, before the
	/// byte conversion.
	/// </summary>
	public class TElXMLBase64Transform : TElXMLTransform
	{
		protected internal bool FOldMode;
		/// <summary>
		/// The copy keeps the algorithm URI, the shared XML element reference and the mode flag.
		/// </summary>
		protected internal override TElXMLTransform Clone()
		{
			TElXMLTransform Result = new TElXMLBase64Transform();
			Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
			Result.XMLElement = FXMLElement;

			((TElXMLBase64Transform)Result).FOldMode = FOldMode;

			return Result;
		}

		internal bool OldMode
		{
			get { return FOldMode; }
			set { FOldMode = value; }
		}

		public TElXMLBase64Transform() : base()
		{
			FTransformProperties = new SBBaseClasses.TElSet();
			FOldMode = false;
		}

		public override string GetDefaultTransformAlgorithmURI()
		{
			string Result = "http://www.w3.org/2000/09/xmldsig#base64";
			return Result;
		}

		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool Result = Algorithm == "http://www.w3.org/2000/09/xmldsig#base64";
			return Result;
		}

		public override TElXMLTransform CreateInstance()
		{
			TElXMLTransform Result = new TElXMLBase64Transform();
			return Result;
		}

        /// <summary>
        /// Returns 1. Empty or null input yields empty transformed data without calling the codec.
        /// </summary>
        public override short TransformData(byte[] Data)
        {
            ClearData();
            short Result = 1;
            if ((Data != null ? Data.Length : 0) <= 0)
            {
                SBUtils.__Global.SetLength(ref FTransformedData, 0);
                return Result;
            }

            int DestCount;

            if (FOldMode)
            {
                // The first call, with a zero count, fills DestCount with the size needed. The
                // buffer is then sized, and the second call does the real conversion, whose result
                // decides success.
                DestCount = 0;
                SBEncoding.__Global.Base64Encode(Data, ref FTransformedData, ref DestCount, false);
                SBUtils.__Global.SetLength(ref FTransformedData, DestCount);
                if (!SBEncoding.__Global.Base64Encode(Data, ref FTransformedData, ref DestCount, false))
                    throw new SBXMLDefs.EElXMLTransformError(725511, "Transform from Base64 failed.");
                // The final SetLength trims the buffer to the length actually written, which may
                // be shorter than the estimate.
                SBUtils.__Global.SetLength(ref FTransformedData, DestCount);
            }
            else
            {
                DestCount = 0;
                SBEncoding.__Global.Base64Decode(Data, ref FTransformedData, ref DestCount);
                SBUtils.__Global.SetLength(ref FTransformedData, DestCount);
                // The decoder signals success with 0; any other return value is treated as
                // malformed Base64 input.
                if (SBEncoding.__Global.Base64Decode(Data, ref FTransformedData, ref DestCount) != 0)
                    throw new SBXMLDefs.EElXMLTransformError(725511, "Transform from Base64 failed.");
                SBUtils.__Global.SetLength(ref FTransformedData, DestCount);
            }

            return Result;
        }

        /// <summary>
        /// In old mode the node is serialised to bytes first. Otherwise only character content is
        /// used: an element's text, or the data of a text or CDATA node. Any other node kind
        /// decodes to empty output.
        /// </summary>
        public override short TransformData(SBXMLCore.TElXMLDOMNode Node, SBXMLCore.TElXMLDOMNode Reference)
        {
			short Result;
			if (FOldMode)
                Result = TransformData(__Global.TransformNodeToData(Node, Reference, 1));
            else
			{
                if (Node is SBXMLCore.TElXMLDOMElement)
                    Result = TransformData(SBUtils.__Global.BytesOfString(SBXMLUtils.__Global.GetTextFromXMLElement((Node as SBXMLCore.TElXMLDOMElement))));
				else if (Node.NodeType == SBXMLDefs.__Global.TEXT_NODE || Node.NodeType == SBXMLDefs.__Global.CDATA_SECTION_NODE)
                    Result = TransformData(SBUtils.__Global.BytesOfString(((SBXMLCore.TElXMLDOMCharacterData) Node).Data));
                else
                    Result = TransformData((byte[]) null);
            }

            return Result;
        }

        /// <summary>
        /// In non-old mode the character content of element, text and CDATA nodes is joined in list
        /// order and decoded once, so Base64 split across several nodes decodes as one stream.
        /// Other node kinds add nothing.
        /// </summary>
        public override short TransformData(SBXMLCore.TElXMLDOMNodeList Nodes, SBXMLCore.TElXMLDOMNode[] Reference)
        {
            string S;
            SBXMLCore.TElXMLDOMNode Node;
            short Result;
            if (FOldMode)
                Result = TransformData(__Global.TransformNodesToData(Nodes, Reference, 1, ""));
            else
            {
                S = "";
                try
                {
                    for (Node = Nodes.GetFirstNode(); Node != null; Node = Nodes.GetNextNode(Node))
                    {
                        if (Node.NodeType == SBXMLDefs.__Global.ELEMENT_NODE)
                            S += SBXMLUtils.__Global.GetTextFromXMLElement((Node as SBXMLCore.TElXMLDOMElement));
                        else if (Node.NodeType == SBXMLDefs.__Global.TEXT_NODE || Node.NodeType == SBXMLDefs.__Global.CDATA_SECTION_NODE)
                            S += ((SBXMLCore.TElXMLDOMCharacterData) Node).Data;
                    }

                    Result = TransformData(SBUtils.__Global.BytesOfString(S));
                }
                finally
                {
                    // The joined string is released even if decoding throws.
                    SBUtils.__Global.ReleaseString(ref S);
                }
            }

            return Result;
        }

        public override TElXMLTransform.MetaClass GetMetaClass()
        {
            return TElXMLBase64Transform.MetaClass.Instance;
        }

		public new class MetaClass : TElXMLTransform.MetaClass
		{
			public static readonly TElXMLBase64Transform.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElXMLBase64Transform.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLBase64Transform);
			}

			public override object @new()
			{
				return new TElXMLBase64Transform();
			}
		}
	}

	/// <summary>
	/// Implements the XPath filtering transform. The stored expression is used as a predicate over
	/// every node, attribute and namespace node of the document. Prefixes in it resolve through a
	/// map built from declarations on the XPath element plus those inherited from the transform's
	/// ancestors.
	/// </summary>
	public class TElXMLXPathTransform : TElXMLTransform
	{
		/// <summary>
		/// Prefixes taken from the XPath element when loaded, or added by callers. SaveToXML writes
		/// these back out.
		/// </summary>
		protected internal SBXMLCore.TElXMLNamespaceMap FNamespaceMap;
		/// <summary>
		/// Working map rebuilt before each evaluation from NamespaceMap plus ancestor declarations;
		/// it is what the XPath engine actually receives.
		/// </summary>
		protected internal SBXMLCore.TElXMLNamespaceMap FFullNamespaceMap;
		/// <summary>
		/// The XPath element this transform was loaded from or last saved to. It is the context
		/// node returned by here().
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMElement FXPathXMLElement;
		protected internal string FXPath;

		/// <summary>
		/// Answers only here(), returning the XPath element. It throws when the transform has
		/// neither been loaded nor saved. For other function names List is left as it was.
		/// </summary>
		protected internal void HandleCustomFunction(
            object Sender, string FunctionName, ref SBLists.ArrayList List)
        {
            if (FunctionName == "here")
            {
                if (FXPathXMLElement == null)
                    throw new SBXMLDefs.EElXMLTransformError(725512, 
                        "Context required for here() function (XPath transform is not saved).");
                List = new SBLists.ArrayList();
                List.Add(FXPathXMLElement);
            }
        }

		/// <summary>
		/// Rebuilds FFullNamespaceMap. Explicit non-empty prefixes from NamespaceMap go in first.
		/// Then, only when both elements are known, xmlns:prefix declarations are collected walking
		/// up from the transform's parent.
		/// </summary>
		protected internal void UpdateKnownNamespaceURIs()
		{
			SBXMLCore.TElXMLDOMNode Node;
			SBXMLCore.TElXMLDOMElement Elem;
			string A = null;
			string V = null;
			FFullNamespaceMap.Clear();
			int i;
			for (i = 0; i < FNamespaceMap.Count; i++)
			{
				string tempVar = FNamespaceMap[i];
				if ((tempVar != null ? tempVar.Length : 0) > 0)
					FFullNamespaceMap.AddNamespace(FNamespaceMap[i], FNamespaceMap.get_URI(i));
			}
			if (FXMLElement != null && FXPathXMLElement != null)
			{
				for (Node = FXMLElement.ParentNode; Node != null; Node = Node.ParentNode)
				{
					if (Node.NodeType == SBXMLDefs.__Global.ELEMENT_NODE)
					{
						Elem = Node as SBXMLCore.TElXMLDOMElement;
						for (i = 0; i < Elem.Attributes.Count; i++)
						{
							if (Elem.Attributes[i].Prefix == "xmlns")
							{
								A = Elem.Attributes[i].LocalName;
								V = Elem.Attributes[i].NodeValue;
								string tempVar2 = A;
								// A prefix is added only if not yet mapped, so explicit entries
								// beat inherited ones and nearer ancestors beat farther ones. If a
								// parent declares a="u1" and the grandparent declares a="u2", a
								// resolves to u1.
								if ((tempVar2 != null ? tempVar2.Length : 0) > 0 && (FFullNamespaceMap.FindNamespace(A) == null ? 0 : FFullNamespaceMap.FindNamespace(A)
									.Length) == 0)
									FFullNamespaceMap.AddNamespace(A, V);
							}
						}
					}
				}
				SBUtils.__Global.ReleaseString(ref A);
				SBUtils.__Global.ReleaseString(ref V);
			}
		}

		/// <summary>
		/// The XPath text is copied, and the XPath element is shared by reference so here() keeps
		/// working in the copy. Both namespace maps are copied entry by entry into the new maps.
		/// </summary>
		protected internal override TElXMLTransform Clone()
		{
			int i;
			TElXMLTransform Result = new TElXMLXPathTransform();
			Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
			Result.XMLElement = FXMLElement;
			TElXMLXPathTransform tempVar = (TElXMLXPathTransform)Result;
			tempVar.XPath = XPath;

			((TElXMLXPathTransform)Result).FXPathXMLElement = FXPathXMLElement;

			for (i = 0; i < NamespaceMap.Count; i++)
				((TElXMLXPathTransform)Result).NamespaceMap.AddNamespace(NamespaceMap[i], NamespaceMap.get_URI(i));

			for (i = 0; i < FFullNamespaceMap.Count; i++)
				((TElXMLXPathTransform)Result).FFullNamespaceMap.AddNamespace(FFullNamespaceMap[i], FFullNamespaceMap.get_URI(i));

			return Result;
		}

		public TElXMLXPathTransform() : base()
		{
			FTransformProperties = new SBBaseClasses.TElSet((short)2);
			FNamespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			FFullNamespaceMap = new SBXMLCore.TElXMLNamespaceMap();
			FXPath = SBXMLDefs.__Global.EmptyXMLString;
			FXPathXMLElement = null;
		}

		/// <summary>
		/// The namespace maps are freed and the element reference dropped before the base class
		/// tears down its own state.
		/// </summary>
		public override void Destroy()
		{
			object self0 = FFullNamespaceMap;
			SBUtils.__Global.FreeAndNil(ref self0);
			FFullNamespaceMap = (SBXMLCore.TElXMLNamespaceMap)self0;
			object self1 = FNamespaceMap;
			SBUtils.__Global.FreeAndNil(ref self1);
			FNamespaceMap = (SBXMLCore.TElXMLNamespaceMap)self1;
			SBUtils.__Global.ReleaseString(ref FXPath);
			FXPathXMLElement = null;
			base.Destroy();
		}

		public override string GetDefaultTransformAlgorithmURI()
		{
			string Result = SBXMLDefs.__Global.xmlXPath.DefaultVersion;
			return Result;
		}

		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool Result = SBXMLDefs.__Global.xmlXPath.IsEqual(Algorithm);
			return Result;
		}

		public override TElXMLTransform CreateInstance()
		{
			TElXMLTransform Result = new TElXMLXPathTransform();
			return Result;
		}

		/// <summary>
		/// Resets the expression, the here() context and both namespace maps, along with the base
		/// state.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FXPath = SBXMLDefs.__Global.EmptyXMLString;
			FXPathXMLElement = null;
			FNamespaceMap.Clear();
			FFullNamespaceMap.Clear();
		}

		/// <summary>
		/// Reads the XPath child, keeping it as the here() context, and stores its trimmed text as
		/// the expression. Its xmlns:prefix declarations are recorded in NamespaceMap.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			int i;
			string A = null;
			string V = null;
			SBXMLCore.TElXMLDOMElement xpath;
			base.LoadFromXML(Element);
			xpath = SBXMLSec.__Global.FindChildElementSig(Element, "XPath");
			FXPathXMLElement = xpath;
			if (xpath != null)
			{
				XPath = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(xpath));
				for (i = 0; i < xpath.Attributes.Count; i++)
				{
					if (xpath.Attributes[i].Prefix == "xmlns")
					{
						A = xpath.Attributes[i].LocalName;
						V = xpath.Attributes[i].NodeValue;
						string tempVar = A;
						// When the declaration's local name is empty, the XPath element's own
						// prefix and namespace URI are recorded instead. A mapping whose prefix is
						// still empty is dropped.
						if ((tempVar != null ? tempVar.Length : 0) == 0)
						{
							A = xpath.Prefix;
							V = xpath.NamespaceURI;
						}
						string tempVar2 = A;
						if ((tempVar2 != null ? tempVar2.Length : 0) > 0)
							FNamespaceMap.AddNamespace(A, V);
					}
				}
				SBUtils.__Global.ReleaseString(ref A);
				SBUtils.__Global.ReleaseString(ref V);
			}
		}

		/// <summary>
		/// Writes an XPath element in the XML-DSig namespace, declaring each mapped prefix except
		/// empty ones and "xml" as an xmlns attribute. The element is remembered so here() refers
		/// to the saved node.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document,
			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int i;
			string S = null;
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			SBXMLCore.TElXMLDOMElement xpath = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "XPath");
			FXPathXMLElement = xpath;
			for (i = 0; i < NamespaceMap.Count; i++)
			{
				S = NamespaceMap[i];
				string tempVar = S;
				if ((tempVar != null ? tempVar.Length : 0) > 0 && S != "xml")
				{
					xpath.SetAttributeNS("", "xmlns:" + S, NamespaceMap.get_URI(i));
				}
				SBUtils.__Global.ReleaseString(ref S);
			}
            SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(
                Formatter, Result, xpath, XPath, 0);
            return Result;
        }

        /// <summary>
        /// Same flow as the enveloped transform: parse the bytes, keep the document alive in
        /// FLoadedDocument, and filter from its root element.
        /// </summary>
        public override short TransformData(byte[] Data)
        {
            ClearData();
            try
            {
				object self0 = FLoadedDocument;
				SBUtils.__Global.FreeAndNil(ref self0);
				FLoadedDocument = (SBXMLCore.TElXMLDOMDocument)self0;
                FLoadedDocument = __Global.LoadDocumentFromData(Data);
                return TransformData(FLoadedDocument.DocumentElement, null);
            }
            catch (Exception Except)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(Except, ""))
                    throw;

                throw new SBXMLDefs.EElXMLTransformError(725514, "Cann't apply {0} transform to binary data. ({1})", "XPath", Except.Message);
            }
        }

        /// <summary>
        /// Returns 4. A null node leaves the data cleared. The namespace map is rebuilt on every
        /// call so ancestor declarations reflect the tree as it is now.
        /// </summary>
        public override short TransformData(SBXMLCore.TElXMLDOMNode Node, SBXMLCore.TElXMLDOMNode Reference)
        {
            ClearData();
            short Result = 4;
            if (Node == null)
                return Result;

            UpdateKnownNamespaceURIs();
            string S = "";
            // The user expression becomes a predicate over all nodes. For example, XPath
            // "not(self::x)" gives "(//. | //@* | //namespace::*)[not(self::x)]". An empty
            // expression keeps every node. Because of the leading //, selection spans the whole
            // document of Node, not just its subtree.
            if ((XPath != null ? XPath.Length : 0) > 0)
                S = "(//. | //@* | //namespace::*)[" + XPath + "]";
            else
                S = "(//. | //@* | //namespace::*)";

            SBXMLCore.TElXMLNodeSet NodeSet = __Global.SelectNodes(Node, S, FFullNamespaceMap, new SBXMLPath.TSBXPathCustomFunctionEvent(HandleCustomFunction));
            int i;
            // Deleting from the end keeps the remaining indexes valid. Document nodes, doctype
            // nodes and the single-space placeholder containers are excluded from the output.
            for (i = NodeSet.Count - 1; i >= 0; i--)
            {
                if ((NodeSet[i] is SBXMLCore.TElXMLDOMDocument) || (NodeSet[i] is SBXMLCore.TElXMLDOMDocumentType) || ((NodeSet[i] is SBXMLCore.TElXMLDOMElement) && (NodeSet[i].NodeName == " ")))
                    NodeSet.Delete(i);
            }
            SBXMLCore.TElXMLDOMNode[] Refs = new SBXMLCore.TElXMLDOMNode[NodeSet.Count];
            for (i = 0; i < NodeSet.Count; i++)
            {
                // Only the starting node takes the caller's reference; every other node is
                // referenced by its own parent.
                if ((NodeSet[i] == Node) && (Reference != null))
                    Refs[i] = Reference;
                else
                    Refs[i] = NodeSet[i].ParentNode;
            }
            // The node set and references are converted into the transformed list and reference
            // array. The node set itself is freed afterwards.
            __Global.ConvertNodesToList(NodeSet, Refs, ref FTransformedNodes, ref FReferenceNodes);
            object self0 = NodeSet;
            SBUtils.__Global.FreeAndNil(ref self0);
            NodeSet = (SBXMLCore.TElXMLNodeSet)self0;
            return Result;
        }

        /// <summary>
        /// Evaluates the expression from each input node in turn and merges the results into one
        /// set without duplicates. Returns 4, and a null list leaves the data cleared.
        /// </summary>
        public override short TransformData(SBXMLCore.TElXMLDOMNodeList Nodes, SBXMLCore.TElXMLDOMNode[] Reference)
        {
            ClearData();
            short Result = 4;
            if (Nodes == null)
                return Result;

            UpdateKnownNamespaceURIs();
            string S = "";
            if ((XPath != null ? XPath.Length : 0) > 0)
                S = "(//. | //@* | //namespace::*)[" + XPath + "]";
            else
                S = "(//. | //@* | //namespace::*)";

            SBXMLCore.TElXMLNodeSet Result2 = new SBXMLCore.TElXMLNodeSet(false);
            SBXMLCore.TElXMLDOMNode[] Refs = new SBXMLCore.TElXMLDOMNode[0];
            object self0;
            try
            {
                int i;
                for (i = 0; i < Nodes.Length; i++)
                {
                    SBXMLCore.TElXMLNodeSet NodeSet = __Global.SelectNodes(
                        Nodes[i], S, FFullNamespaceMap, new SBXMLPath.TSBXPathCustomFunctionEvent(HandleCustomFunction));
                    if (NodeSet != null)
                    {
                        int j;
                        for (j = NodeSet.Count - 1; j >= 0; j--)
                        {
                            // Nodes already collected from an earlier input are removed here.
                            // Since // starts from the document root, inputs from one document
                            // would otherwise add the same nodes repeatedly.
                            if (Result2.HasNode(NodeSet[j]) || (NodeSet[j] is SBXMLCore.TElXMLDOMDocument) || (NodeSet[j] is SBXMLCore.TElXMLDOMDocumentType) || ((NodeSet[j] is SBXMLCore.TElXMLDOMElement) && (NodeSet[j].NodeName == " ")))
                                NodeSet.Delete(j);
                        }
                        // Refs grows by exactly the filtered count, keeping its entries aligned
                        // with the order nodes are added to Result2.
                        int oldSize = (Refs != null ? Refs.Length : 0);
                        self0 = Refs;
                        SBUtils.__Global.SetLength(ref self0, oldSize + NodeSet.Count);
                        Refs = (SBXMLCore.TElXMLDOMNode[])self0;
                        int k;
                        for (j = 0; j < NodeSet.Count; j++)
                        {
                            bool found = false;
							SBXMLCore.TElXMLDOMNode N = NodeSet[j];
                            int idx = -1;
                            Result2.Add(N);
                            // A selected node that is itself one of the inputs takes the caller's
                            // reference at the same index, so Reference must be at least as long
                            // as Nodes. Any other node falls back to its parent.
                            for (k = 0; k < Nodes.Length; k++)
                            {
                                if (N == Nodes[k])
                                {
                                    idx = k;
                                    found = true;
                                    break;
                                }
                            }
                            if (found && (Reference != null))
                                Refs[oldSize + j] = Reference[idx];
                            else
                                Refs[oldSize + j] = N.ParentNode;
                        }
                        self0 = NodeSet;
                        SBUtils.__Global.FreeAndNil(ref self0);
                        NodeSet = (SBXMLCore.TElXMLNodeSet)self0;
                    }
                }
                __Global.ConvertNodesToList(Result2, Refs, ref FTransformedNodes, ref FReferenceNodes);
                self0 = Result2;
                SBUtils.__Global.FreeAndNil(ref self0);
                Result2 = (SBXMLCore.TElXMLNodeSet)self0;
            }
            finally
            {
                // The expression string and the temporary reference array are released even if
                // selection throws.
                SBUtils.__Global.ReleaseString(ref S);
                object tempObj = Refs;
                SBUtils.__Global.SetLength(ref tempObj, 0);
                Refs = (SBXMLCore.TElXMLDOMNode[])tempObj;
                Refs = null;
            }
            return Result;
        }

		/// <summary>
		/// Read-only access to the explicit prefix map; callers add entries to it directly, and
		/// those entries override inherited declarations.
		/// </summary>
		public SBXMLCore.TElXMLNamespaceMap NamespaceMap
		{
			get { return FNamespaceMap; }
		}

		public string XPath
		{
			get { return FXPath; }
			set { FXPath = value; }
		}

		public override TElXMLTransform.MetaClass GetMetaClass()
		{
			return TElXMLXPathTransform.MetaClass.Instance;
		}

		/// <summary>
		/// Per-class singleton descriptor, built once in the static constructor, that reports and
		/// creates the XPath transform type.
		/// </summary>
		public new class MetaClass : TElXMLTransform.MetaClass
		{
			public static readonly TElXMLXPathTransform.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElXMLXPathTransform.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLXPathTransform);
			}

			public override object @new()
			{
				return new TElXMLXPathTransform();
			}
		}
	}
}
