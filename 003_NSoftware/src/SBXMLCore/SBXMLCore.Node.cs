/*
 * Base class for the nodes of an XML DOM tree. Each node keeps a parent link, previous and next
 * sibling links, its owner document and a zero-based index among its siblings. The first-child and
 * last-child slots are virtual, so only subclasses that override them can hold children. Tree
 * edits rewire these links and keep the sibling indices consecutive: RemoveChild and ClearChilds
 * free nodes, while DetachChild hands them back. Output goes through the owner document's parser,
 * and a save can record where each node's text starts and how long it is, so RawData can read
 * those bytes back later. Escaping depends on whether the node sits under an attribute and on the
 * save method.
 */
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
	public abstract partial class TElXMLDOMNode : TSBLightweightDisposableBase
	{
		/// <summary>
		/// Parser position where this node's serialized output began, captured by SafeSaveToStream;
		/// GetRawData seeks the codec stream to this offset.
		/// </summary>
		protected internal int fPosInStream;

		/// <summary>
		/// Length of that serialized span (end sPos minus start); stays 0 until a save records it,
		/// which RawDataLength then reports.
		/// </summary>
		protected internal int fLenInStream;

		protected internal TElXMLDOMNode fParentNode;

		/// <summary>
		/// The sibling links form a doubly linked list under fParentNode, null at both ends; the
		/// parent's first and last child pointers mark its ends.
		/// </summary>
		protected internal TElXMLDOMNode fPreviousSibling;

		protected internal TElXMLDOMNode fNextSibling;

		protected internal TElXMLDOMDocument fOwnerDocument;

		/// <summary>
		/// Zero-based position among siblings; AppendChild, InsertBefore, RemoveChild and
		/// DetachChild shift the following siblings so the indices stay consecutive.
		/// </summary>
		protected internal int fRelativeIndex;

		/// <summary>
		/// The type codes tested below are the DOM numbers: 1 element, 2 attribute, 3 text, 9
		/// document, 11 document fragment.
		/// </summary>
		protected internal abstract int GetNodeType();
		protected internal abstract string GetLocalName();

		/// <summary>
		/// Returns false on failure; callers go through SafeParseFromStream or ReloadData, which
		/// rewind the parser around this call.
		/// </summary>
		protected internal abstract bool ParseFromStream(short Mode, bool aReload);

		protected internal abstract void InternalSaveToStream(Int16 aMethod);

		protected internal virtual string GetNodeName()
		{
			string Result = GetLocalName();
			return Result;
		}

		protected internal virtual string GetPrefix()
		{
			string result = "";
			return result;
		}

		protected internal virtual string GetNamespaceURI()
		{
			string result = "";
			return result;
		}

		protected internal virtual bool GetLoaded()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// The base node has no children; container subclasses override these getters and setters,
		/// and the setters below throw so that a leaf refuses children.
		/// </summary>
		protected internal virtual TElXMLDOMNode GetFirstChild()
		{
			TElXMLDOMNode result = null;
			return result;
		}

		protected internal virtual TElXMLDOMNode GetLastChild()
		{
			TElXMLDOMNode result = null;
			return result;
		}

		protected internal virtual void SetFirstChild(TElXMLDOMNode Node)
		{
			throw new EXMLDOMSyntax(725048, "Node can't have child elements.");
		}

		protected internal virtual void SetLastChild(TElXMLDOMNode Node)
		{
			throw new EXMLDOMSyntax(725048, "Node can't have child elements.");
		}

		/// <summary>
		/// Walks backwards from the last child and reads PreviousSibling before freeing, because
		/// the freed node's Destroy nulls its own sibling links; each child's Destroy also clears
		/// its own subtree.
		/// </summary>
		protected internal virtual void ClearChilds()
		{
			object tmpObj;
			TElXMLDOMNode iPos = this.LastChild;
			TElXMLDOMNode tmpPos;
			while (iPos != null)
			{
				tmpPos = iPos.PreviousSibling;
				tmpObj = (object)iPos;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				iPos = ((TElXMLDOMNode)tmpObj);
				iPos = tmpPos;
			}
		}

		protected internal virtual TElXMLDOMNodeList GetChildNodes()
		{
			TElXMLDOMNodeList result = null;
			return result;
		}

		/// <summary>
		/// A new node starts unattached with no recorded stream span; its owner never changes, and
		/// AppendChild and InsertBefore reject nodes owned by another document.
		/// </summary>
		protected internal TElXMLDOMNode(TElXMLDOMDocument aOwner)
		{
			fOwnerDocument = aOwner;
			fPosInStream = 0;
			fLenInStream = 0;
			fRelativeIndex = 0;
			fParentNode = null;
			fPreviousSibling = null;
			fNextSibling = null;
			fRelativeIndex = 0;
		}

		/// <summary>
		/// Saves each child in order through SafeSaveToStream, so every child records its own span.
		/// </summary>
		protected internal void SaveChildrenToStream(Int16 aMethod)
		{
			TElXMLDOMNode tmpChild;
			tmpChild = this.FirstChild;
			while (tmpChild != null)
			{
				tmpChild.SafeSaveToStream(aMethod);
				tmpChild = tmpChild.NextSibling;
			}
		}

		/// <summary>
		/// Stops at the first child that fails and returns false; children before it stay reloaded,
		/// and SafeParseFromStream has already rewound the parser for the failed child.
		/// </summary>
		protected internal virtual bool ReloadChildrenFromStream(Int16 Mode)
		{
			TElXMLDOMNode tmpChild;
			bool Result = false;
			tmpChild = this.FirstChild;
			while (tmpChild != null)
			{
				if (!tmpChild.SafeParseFromStream(Mode, true))
				{
					return Result;
				}
				tmpChild = tmpChild.NextSibling;
			}
			Result = true;
			return Result;
		}

		/// <summary>
		/// Parser and Codec only dereference the owner document's fields; they may return null if
		/// the document has none yet.
		/// </summary>
		protected internal TElXMLParser Parser()
		{
			TElXMLParser result = fOwnerDocument.fParser;
			return result;
		}

		protected internal TElXMLCodec Codec()
		{
			TElXMLCodec result = fOwnerDocument.fEnc;
			return result;
		}

		/// <summary>
		/// Deep-clones each child into aCloneOwner and appends the clone to aCopy; aCopy must
		/// belong to aCloneOwner, or AppendChild throws the wrong-document error. Cloned elements
		/// have prefix updating turned off only for the duration of the append.
		/// </summary>
		protected internal void CloneChildren(TElXMLDOMNode aCopy, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMNode tmpChild;
			TElXMLDOMNode tmpNewChild;
			tmpChild = this.FirstChild;
			while (tmpChild != null)
			{
				tmpNewChild = tmpChild.CloneNode(true, aCloneOwner);
				if (tmpNewChild is TElXMLDOMElement)
				{
					((TElXMLDOMElement)tmpNewChild).fDisablePrefixUpdate = true;
					aCopy.AppendChild(tmpNewChild);
					((TElXMLDOMElement)tmpNewChild).fDisablePrefixUpdate = false;
				}
				else
					aCopy.AppendChild(tmpNewChild);
				tmpChild = tmpChild.NextSibling;
			}
		}

		/// <summary>
		/// Returns hs with XML escapes applied, building the result in a char buffer; the rules
		/// match NormalizeAndSaveTextToStream, except that this method has no surrogate-pair
		/// branch.
		/// </summary>
		protected internal string NormalizeText(string hs, Int16 aMethod)
		{
			char[] tmpBuf = null;
			string tmpStr = null;
			int OldLength;
			int J;
			OldLength = 0;
			// The buffer starts at the input length, which is enough when nothing needs escaping;
			// an empty or null hs gives an empty result.
			SBUtils.__Global.SetLength(ref tmpBuf, String.IsNullOrEmpty(hs) ? 0: hs.Length);
			int LoopTo = (String.IsNullOrEmpty(hs) ? 0 : hs.Length) - 1;
			// Per character: a double quote is escaped only under an attribute; an apostrophe only
			// under an attribute quoted with an apostrophe and with method 0 or 5; ampersand and
			// less-than always; greater-than only when the parent is not an attribute.
			for (int i = 0; i <= LoopTo; i++)
			{
				tmpStr = "";
				// Line feed and tab become character references only when this node sits under an
				// attribute; elsewhere tmpStr stays empty and they are copied as they are.
				if (hs[i] == Convert.ToChar(10))
				{
					if (this.fParentNode != null && this.fParentNode is TElXMLDOMAttr)
						tmpStr = "&#xA;";
				}
				else if (hs[i] == Convert.ToChar(9))
				{
					if (this.fParentNode != null && this.fParentNode is TElXMLDOMAttr)
						tmpStr = "&#x9;";
				}
				else if (hs[i] < Convert.ToChar(32))
				{
					// Other control characters become upper-case hex character references;
					// carriage return is left raw only for methods 0 and 5.
					if (hs[i] != Convert.ToChar(13) || !(aMethod == 0 || aMethod == 5))
						tmpStr = "&#x" + SBUtils.__Global.IntToHex(hs[i], 0).ToUpper() + ";";
				}
				else if ((hs[i] == Convert.ToChar(34) && this.fParentNode != null && this.fParentNode is TElXMLDOMAttr))
					tmpStr = "&quot;";
				else if ((hs[i] == Convert.ToChar(39) && (aMethod == 0 || aMethod == 5) && this.fParentNode != null && this.fParentNode is TElXMLDOMAttr && ((TElXMLDOMAttr)this.fParentNode).Quote == Convert.ToChar(39)))
					tmpStr = "&apos;";
				else if (hs[i] == Convert.ToChar(38))
					tmpStr = "&amp;";
				else if (hs[i] == Convert.ToChar(60))
					tmpStr = "&lt;";
				else if ((hs[i] == Convert.ToChar(62) && (this.fParentNode == null || !(this.fParentNode is TElXMLDOMAttr))))
					tmpStr = "&gt;";
				if (String.IsNullOrEmpty(tmpStr))
				{
					// When the buffer is full, a plain character grows it by a quarter plus one.
					if (OldLength >= tmpBuf.Length)
						SBUtils.__Global.SetLength(ref tmpBuf, OldLength + (OldLength >> 2) + 1);
					tmpBuf[OldLength] = hs[i];
					OldLength++;
				}
				else
				{
					int NewLength;
					NewLength = OldLength + tmpStr.Length;
					if (tmpBuf.Length < NewLength)
					{
						// An escape grows the buffer to the larger of the exact need and OldLength
						// plus a quarter. Example "a<b": buffer 3; 'a' gives length 1; "&lt;"
						// needs 5, so the buffer becomes 5 and the length 5; 'b' finds it full and
						// grows it to 7; the result is "a&lt;b".
						if (NewLength < OldLength + (OldLength >> 2))
							NewLength = OldLength + (OldLength >> 2);
						SBUtils.__Global.SetLength(ref tmpBuf, NewLength);
					}
					int LoopTo1 = tmpStr.Length - 1;
					for (J = 0; J <= LoopTo1; J++)
					{
						tmpBuf[OldLength] = tmpStr[J];
						OldLength++;
					}
				}
			}
			// Only the first OldLength characters are filled; the buffer may be longer.
			string Result = new string(tmpBuf, 0, OldLength);
			SBUtils.__Global.ReleaseArray(ref tmpBuf);
			SBUtils.__Global.ReleaseString(ref tmpStr);
			return Result;
		}

		/// <summary>
		/// Applies the same escaping as NormalizeText but writes each piece straight to the parser
		/// instead of building a string.
		/// </summary>
		protected internal void NormalizeAndSaveTextToStream(string hs, Int16 aMethod)
		{
			TElXMLDOMNode DE1 = this;
			int N;
			char C;
			bool Found;
			N = 0;
			while (N <= (String.IsNullOrEmpty(hs) ? 0 : hs.Length) - 1)
			{
				C = hs[N];
				// A high surrogate (0xD800–0xDBFF) that has a following character is written
				// together with that character as one text element, and both are skipped past. A
				// high surrogate at the very end falls through to the per-character path.
				if ((C & 0xFC00) == 0xD800 && N < (String.IsNullOrEmpty(hs) ? 0 : hs.Length) - 1)
				{
					DE1.Parser().WriteTextElement("" + new string(C, 1) + new string(hs[N + 1], 1));
					N += 2;
					continue;
				}
				Found = false;
				if (C < Convert.ToChar(32))
				{
                    // Line feed or tab outside an attribute, and carriage return under methods 0
                    // and 5, leave Found false, so they are written raw below.
                    if (C == Convert.ToChar(10))
                    {
                        if (fParentNode != null && fParentNode is TElXMLDOMAttr)
                        {
                            DE1.Parser().Write("&#xA;");
                            Found = true;
                        }
                    }
                    else if (C == Convert.ToChar(9))
                    {
                        if (fParentNode != null && fParentNode is TElXMLDOMAttr)
                        {
                            Found = true;
                            DE1.Parser().Write("&#x9;");
                        }
                    }
                    else if (C != Convert.ToChar(13) || !(aMethod == 0 || aMethod == 5))
                    {
                        DE1.Parser().Write("&#x");
                        DE1.Parser().Write(SBUtils.__Global.IntToHex(C, 0).ToUpper());
                        DE1.Parser().Write(';');
                        Found = true;
                    }
				}
				else if ((C == Convert.ToChar(34) && fParentNode != null && fParentNode is TElXMLDOMAttr))
				{
					DE1.Parser().Write("&quot;");
					Found = true;
				}
				else if ((C == Convert.ToChar(39) && (aMethod == 0 || aMethod == 5) && fParentNode != null && fParentNode is TElXMLDOMAttr && ((TElXMLDOMAttr)fParentNode).Quote == Convert.ToChar(39)))
				{
					DE1.Parser().Write("&apos;");
					Found = true;
				}
				else if (C == Convert.ToChar(38))
				{
					DE1.Parser().Write("&amp;");
					Found = true;
				}
				else if (C == Convert.ToChar(60))
				{
					DE1.Parser().Write("&lt;");
					Found = true;
				}
				else if ((C == Convert.ToChar(62) && (fParentNode == null || !(fParentNode is TElXMLDOMAttr))))
				{
					DE1.Parser().Write("&gt;");
					Found = true;
				}
                if (!Found)
					DE1.Parser().Write(C);
				N++;
			}
		}

		/// <summary>
		/// Notes the parser's LastPos before parsing; on failure it puts sPos back there and calls
		/// NextChar, so the next parse resumes from that point. On success the parser is left after
		/// this node.
		/// </summary>
		protected internal bool SafeParseFromStream(Int16 Mode, bool aReload)
		{
			TElXMLDOMNode DE1 = this;
			int LastPos = (int)DE1.Parser().LastPos;
			bool Result = ParseFromStream(Mode, aReload);
			if (!Result)
			{
				DE1.Parser().sPos  = LastPos;
				DE1.Parser().NextChar();
			}
			return Result;
		}

		protected internal void SafeSaveToStream(Int16 aMethod)
		{
			TElXMLDOMNode DE1 = this;
			// The span is recorded only while fOEnc is null. GetOuterXMLCanonical sets fOEnc to a
			// string codec, so outer-XML calls leave the recorded span unchanged. Example: sPos
			// 100 before and 160 after gives position 100 and length 60.
			if (DE1.Parser() != null && DE1.Parser().fOEnc == null)
				fPosInStream = (int)DE1.Parser().sPos;
			InternalSaveToStream(aMethod);
			if (DE1.Parser() != null && DE1.Parser().fOEnc == null)
				fLenInStream = (int)(DE1.Parser().sPos - fPosInStream);
		}

		/// <summary>
		/// Needs the document's codec. Seeks its stream to the recorded start, reads fLenInStream
		/// bytes, then restores the previous position so that reading continues where it was.
		/// </summary>
		protected internal byte[] GetRawData()
		{
			if (fOwnerDocument.fEnc == null)
				throw new EElXMLError(725047, "Failed to load RawData.");
			int OldPos;
			OldPos = (int)fOwnerDocument.fEnc.Stream.Position;
			fOwnerDocument.fEnc.Stream.Position = fPosInStream;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, fLenInStream);
			__Global.ReadArr(fOwnerDocument.fEnc.Stream, Result);
			fOwnerDocument.fEnc.Stream.Position = OldPos;
			return Result;
		}

		/// <summary>
		/// Serializes with method 0 through GetOuterXMLCanonical.
		/// </summary>
		protected internal string GetOuterXML()
		{
			string Result;
			Result = GetOuterXMLCanonical(0);
			return Result;
		}

		protected internal virtual string GetNodeValue()
		{
			string result = "";
			return result;
		}

		protected internal virtual void SetNodeValue(string aValue)
		{
		}

		protected internal virtual TElXMLDOMNamedNodeMap GetAttributes()
		{
			TElXMLDOMNamedNodeMap result = null;
			return result;
		}
		/// <summary>
		/// Frees every child first, then nulls its own links. Removing the node from its parent's
		/// list is left to the caller, as RemoveChild does before freeing.
		/// </summary>
		public override void Destroy()
		{
			ClearChilds();
			fParentNode = null;
			fPreviousSibling = null;
			fNextSibling = null;
			base.Destroy();
		}

		/// <summary>
		/// Unlike SafeParseFromStream, this rewinds the parser to LastPos whether or not parsing
		/// succeeds; it throws if there is no parser or no document codec.
		/// </summary>
		public bool ReloadData(Int16 LoadedData)
		{
			TElXMLDOMNode DE1 = this;
			if (DE1.Parser() == null || !(DE1.OwnerDocument.fEnc != null))
				throw new EElXMLError(725046, "Failed to reload node data.");
			int LastPos = (int)DE1.Parser().LastPos;
			bool Result = ParseFromStream(LoadedData, true);
			DE1.Parser().sPos = LastPos;
			DE1.Parser().NextChar();
			return Result;
		}
		/// <summary>
		/// The base only passes the request down to each child recursively; subclasses that drop
		/// data override this.
		/// </summary>
		public virtual void UnloadData(Int16 DataToUnload)
		{
			TElXMLDOMNode ChildNode;
			ChildNode = this.FirstChild;
			while (ChildNode != null)
			{
				ChildNode.UnloadData(DataToUnload);
				ChildNode = ChildNode.NextSibling;
			}
		}

        /// <summary>
        /// Creates the document's parser on first use and points its output at a fresh string
        /// codec. It serializes this node with aMethod and returns the collected text. The finally
        /// block resets fOEnc to null and frees the codec even if saving throws; Data is read
        /// before that happens.
        /// </summary>
        public virtual string GetOuterXMLCanonical(short aMethod)
		{
			TElXMLDOMNode DE1 = this;
			if (fOwnerDocument.fParser == null)
				fOwnerDocument.fParser = new TElXMLParser(DE1.OwnerDocument, false, "", true);
			TElXMLStringCodec Co = new TElXMLStringCodec();
			try
			{
				fOwnerDocument.fParser.fOEnc = Co;
				InternalSaveToStream(aMethod);
				return Co.Data;
			}
			finally
			{
				fOwnerDocument.fParser.fOEnc = null;
				object tmpObj = (object)Co;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				Co = ((TElXMLStringCodec)tmpObj);
			}
		}

		/// <summary>
		/// The base ignores InclNSPrefixList and serializes exactly as the single-argument overload
		/// does.
		/// </summary>
		public virtual string GetOuterXMLCanonical(Int16 aMethod, string InclNSPrefixList)
		{
			string Result = GetOuterXMLCanonical(aMethod);
			return Result;
		}


		public int RelativeIndex
		{
			get
			{
				return fRelativeIndex;
			}
		}

		public string NodeName
		{
			get
			{
				return GetNodeName();
			}
		}

		public string NodeValue
		{
			get
			{
				return GetNodeValue();
			}
			set
			{
				SetNodeValue(value);
			}
		}

		public int NodeType
		{
			get
			{
				return GetNodeType();
			}
		}

		public TElXMLDOMNode ParentNode
		{
			get
			{
				return fParentNode;
			}
		}

		public TElXMLDOMNode FirstChild
		{
			get
			{
				return GetFirstChild();
			}
		}

		public TElXMLDOMNode LastChild
		{
			get
			{
				return GetLastChild();
			}
		}

		public TElXMLDOMNodeList ChildNodes
		{
			get
			{
				return GetChildNodes();
			}
		}

		public TElXMLDOMNode PreviousSibling
		{
			get
			{
				return fPreviousSibling;
			}
		}

		public TElXMLDOMNode NextSibling
		{
			get
			{
				return fNextSibling;
			}
		}

		public TElXMLDOMNamedNodeMap Attributes
		{
			get
			{
				return GetAttributes();
			}
		}

		public TElXMLDOMDocument OwnerDocument
		{
			get
			{
				return fOwnerDocument;
			}
		}
		public byte[] RawData
		{
			get
			{
				TElXMLDOMNode DE1 = this;
				return DE1.GetRawData();
			}
		}
		public int RawDataLength
		{
			get
			{
				return fLenInStream;
			}
		}

		public bool Loaded
		{
			get
			{
				return GetLoaded();
			}
		}

		public string OuterXML
		{
			get
			{
				TElXMLDOMNode DE1 = this;
				return DE1.GetOuterXML();
			}
		}
		/// <summary>
		/// A null RefChild appends instead; a null NewChild, or a NewChild that is RefChild,
		/// changes nothing and is returned.
		/// </summary>
		public virtual TElXMLDOMNode InsertBefore(TElXMLDOMNode NewChild, TElXMLDOMNode RefChild)
		{
			TElXMLDOMNode DE1 = this;
			TElXMLDOMNode tmpNode;
			TElXMLDOMNode Result = NewChild;
			if (RefChild == null)
			{
				AppendChild(NewChild);
				return Result;
			}
			if (NewChild == null || NewChild == RefChild)
				return Result;
			if (NewChild.fOwnerDocument != fOwnerDocument)
				throw new EXMLDOMWrongDocument(725049, "Node.InsertBefore");
			if (NewChild.NodeType == 9)
				throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ Document");
			if (NewChild.NodeType == 11)
				throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ DocumentFragment");
			if (NewChild.NodeType == 2)
				throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ Attribute");
			if (RefChild.ParentNode != this)
				throw new EXMLDOMHierarchyRequest(725052, "Node.InsertBefore");
			// Parent node checking
			tmpNode = this;
			// Walks from this node up through its ancestors; finding NewChild there means the
			// insert would make the node its own ancestor.
			while (tmpNode != null)
			{
				if (tmpNode == NewChild)
					throw new EXMLDOMHierarchyRequest(725052, "Node.InsertBefore -> cycled appending");
				tmpNode = tmpNode.ParentNode;
			}
			// End
			if (NewChild.fParentNode != null)
				NewChild.fParentNode.DetachChild(NewChild);
			// RefChild.fPreviousSibling still holds the old predecessor here; it is read before it
			// is overwritten a few lines down.
			NewChild.fNextSibling = RefChild;
			if (RefChild == DE1.FirstChild)
				SetFirstChild(NewChild);
			else
				RefChild.fPreviousSibling.fNextSibling = NewChild;
			NewChild.fPreviousSibling = RefChild.fPreviousSibling;
			RefChild.fPreviousSibling = NewChild;
			NewChild.fParentNode = this;
			// NewChild takes RefChild's index, and RefChild and every later sibling move up by
			// one. Example: children 0,1,2, inserting before index 1, give new=1, old 1→2, 2→3.
			NewChild.fRelativeIndex = RefChild.fRelativeIndex;
			while (RefChild != null)
			{
				RefChild.fRelativeIndex = RefChild.fRelativeIndex + 1;
				RefChild = RefChild.NextSibling;
			}
			if (NewChild.NodeType == 1)
				((NewChild as TElXMLDOMElement)).UpdatePrefix(true);
			return Result;
		}

		/// <summary>
		/// Inserts first, then removes the old child. RemoveChild frees OldChild, so it must not be
		/// used afterwards. A null OldChild makes this an append.
		/// </summary>
		public virtual TElXMLDOMNode ReplaceChild(TElXMLDOMNode NewChild, TElXMLDOMNode OldChild)
		{
			InsertBefore(NewChild, OldChild);
			if (OldChild != null && OldChild != NewChild)
				RemoveChild(OldChild);
			TElXMLDOMNode Result = NewChild;
			return Result;
		}

		/// <summary>
		/// Unlinks OldChild and then frees it; DetachChild is the version that keeps the node
		/// alive.
		/// </summary>
		public virtual void RemoveChild(TElXMLDOMNode OldChild)
		{
			TElXMLDOMNode DE1 = this;
			if (OldChild == null)
				return;
			object tmpObj;
			if ((OldChild.ParentNode != this))
				throw new EXMLDOMHierarchyRequest(725052, "Node.RemoveChild");
			if (OldChild == DE1.FirstChild)
				SetFirstChild(DE1.FirstChild.fNextSibling);
			else
				OldChild.fPreviousSibling.fNextSibling = OldChild.fNextSibling;
			if (OldChild == DE1.LastChild)
				SetLastChild(DE1.LastChild.fPreviousSibling);
			else
				OldChild.fNextSibling.fPreviousSibling = OldChild.fPreviousSibling;
			TElXMLDOMNode tmpNode;
			// OldChild's own links are still intact here, so its old next sibling starts the
			// renumbering of the following siblings.
			tmpNode = OldChild.fNextSibling;
			while (tmpNode != null)
			{
				tmpNode.fRelativeIndex = tmpNode.fRelativeIndex - 1;
				tmpNode = tmpNode.fNextSibling;
			}

			tmpObj = (object)OldChild;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			OldChild = ((TElXMLDOMNode)tmpObj);
		}

		/// <summary>
		/// Runs the same ownership, type and cycle checks as InsertBefore. The new child gets the
		/// last child's index plus one, or 0 when the list was empty.
		/// </summary>
		public virtual TElXMLDOMNode AppendChild(TElXMLDOMNode NewChild)
		{
			TElXMLDOMNode DE1 = this;
			TElXMLDOMNode tmpParent;
			TElXMLDOMNode Result = NewChild;
			if (NewChild == null) 
				return Result;
			if (NewChild.fOwnerDocument != fOwnerDocument)
				throw new EXMLDOMWrongDocument(725049, "Node.AppendChild");
			if (NewChild.NodeType == 9)
				throw new EXMLDOMNotSupported(725050, "Node.AppendChild w/ Document");
			if (NewChild.NodeType == 11)
				throw new EXMLDOMNotSupported(725050, "Node.AppendChild w/ DocumentFragments");
			if (NewChild.NodeType == 2)
				throw new EXMLDOMNotSupported(725050, "Node.InsertBefore w/ Attribute");
			// Parent node checking
			tmpParent = this;
			while (tmpParent != null)
			{
				if (tmpParent == NewChild)
					throw new EXMLDOMHierarchyRequest(725052, "Node.AppendChild -> cycled appending");
				tmpParent = tmpParent.ParentNode;
			}
			// End

			if (NewChild.fParentNode != null)
				NewChild.fParentNode.DetachChild(NewChild);
			if (DE1.FirstChild != null)
			{
				DE1.LastChild.fNextSibling = NewChild;
				NewChild.fPreviousSibling = DE1.LastChild;
				NewChild.fRelativeIndex = DE1.LastChild.fRelativeIndex + 1;
			}
			else
			{
				SetFirstChild(NewChild);
				NewChild.fRelativeIndex = 0;
			}
			SetLastChild(NewChild);
			NewChild.fParentNode = this;
			if (NewChild.NodeType == 1)
				((NewChild as TElXMLDOMElement)).UpdatePrefix(true);
			return Result;
		}

		public TElXMLDOMNode AppendChild(TElXMLDOMNode NewChild, bool DisablePrefixUpdate)
		{
			TElXMLDOMNode Result;
			
			// Only elements carry the flag; it is cleared in finally even if AppendChild throws.
			if (DisablePrefixUpdate && NewChild.NodeType == 1)
			{
				((NewChild as TElXMLDOMElement)).fDisablePrefixUpdate = true;
				try {
					Result = AppendChild(NewChild);
				} finally {
					((NewChild as TElXMLDOMElement)).fDisablePrefixUpdate = false;
				}
			}
			else
			{
				Result = AppendChild(NewChild);
			}

			return Result;
		}

		public virtual bool HasChildNodes()
		{
			TElXMLDOMNode DE1 = this;
			bool Result = DE1.FirstChild != null;
			return Result;
		}

		/// <summary>
		/// Clones within this node's own document.
		/// </summary>
		public TElXMLDOMNode CloneNode(bool Deep)
		{
			TElXMLDOMNode Result = CloneNode(Deep, fOwnerDocument);
			return Result;
		}

		/// <summary>
		/// The base cannot clone; each concrete node type must override this.
		/// </summary>
		public virtual TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			throw new EXMLDOMNotSupported(724994, "CloneNode isn't implemented for " + this.GetType().Name);
		}

		/// <summary>
		/// Like RemoveChild, but the node survives with its links and index cleared, so it can be
		/// inserted elsewhere; a null OldChild returns null.
		/// </summary>
		public virtual TElXMLDOMNode DetachChild(TElXMLDOMNode OldChild)
		{
			TElXMLDOMNode DE1 = this;
			TElXMLDOMNode tmpNode;
			TElXMLDOMNode Result;

			if (OldChild == null)
			{
				Result = null;
				return Result;
			}
			if ((OldChild.ParentNode != this))
				throw new EXMLDOMHierarchyRequest(725052, "Node.DetachChild");
			if (OldChild == DE1.FirstChild)
				SetFirstChild(DE1.FirstChild.fNextSibling);
			else
				OldChild.fPreviousSibling.fNextSibling = OldChild.fNextSibling;
			if (OldChild == DE1.LastChild)
				SetLastChild(DE1.LastChild.fPreviousSibling);
			else
				OldChild.fNextSibling.fPreviousSibling = OldChild.fPreviousSibling;
			tmpNode = OldChild.fNextSibling;
			while (tmpNode != null)
			{
				tmpNode.fRelativeIndex = tmpNode.fRelativeIndex - 1;
				tmpNode = tmpNode.fNextSibling;
			}
			OldChild.fParentNode = null;
			OldChild.fPreviousSibling = null;
			OldChild.fNextSibling = null;
			OldChild.fRelativeIndex = 0;
			Result = OldChild;
			return Result;
		}

		/// <summary>
		/// Merges runs of adjacent text nodes. After a merge, CurrChild is set back to PrevChild,
		/// so a run of three merges fully: "a","b","c" becomes "ab" and then "abc".
		/// </summary>
		public void Normalize()
		{
			TElXMLDOMNode DE1 = this;
			TElXMLDOMNode CurrChild;
			TElXMLDOMNode PrevChild;
			CurrChild = DE1.FirstChild;
			PrevChild = null;
			while (CurrChild != null)
			{
				if (PrevChild != null && PrevChild.NodeType == 3 && CurrChild.NodeType == 3)
				{
					(PrevChild as TElXMLDOMText).AppendData((CurrChild as TElXMLDOMText).Data);
					DE1.RemoveChild(CurrChild);
					CurrChild = PrevChild;
				}
				else
				{
					// Children that are not merged, including the first child, are normalized
					// recursively.
					CurrChild.Normalize();
				}
				PrevChild = CurrChild;
				CurrChild = CurrChild.NextSibling;
			}
		}

		public string NamespaceURI
		{
			get
			{
				return GetNamespaceURI();
			}
		}

		public string LocalName
		{
			get
			{
				return GetLocalName();
			}
		}

		public string Prefix
		{
			get
			{
				return GetPrefix();
			}
		}

		public virtual bool HasAttributes()
		{
			bool Result = false;
			return Result;
		}

		public virtual bool isSupported(string Feature, string Version)
		{
			bool Result = false;
			return Result;
		}

		public TElXMLDOMNode FindNode(string aNodeName)
		{
			TElXMLDOMNode DE1 = this;
			TElXMLDOMNode Result = DE1.FindNode(aNodeName, false);
			return Result;
		}

		/// <summary>
		/// Depth-first search in document order for an exact NodeName match. A matching child is
		/// returned without searching inside it, and a search that is not Deep looks only at direct
		/// children.
		/// </summary>
		public TElXMLDOMNode FindNode(string aNodeName, bool Deep)
		{
			TElXMLDOMNode DE1 = this;
			TElXMLDOMNode CurChild;
			TElXMLDOMNode Result = null;
			CurChild = DE1.FirstChild;
			while (CurChild != null)
			{
				if (CurChild.NodeName == aNodeName)
				{
					Result = CurChild;
					break;
				}
				else
				{
					if (Deep)
					{
						Result = CurChild.FindNode(aNodeName, Deep);
						if (Result != null)
							break;
					}
				}
				CurChild = CurChild.NextSibling;
			}
			return Result;
		}
	}
}
