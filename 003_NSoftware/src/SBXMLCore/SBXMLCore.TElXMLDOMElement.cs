/*
 * Implements the element node of an XML DOM: its qualified name split into prefix and local name,
 * its namespace URI, an attribute map and a linked list of children reached through first/last
 * pointers and sibling links. Parsing runs on the owner document's shared parser: ParseFromStream
 * reads the start tag and attributes, then ParseInnerXMLFromStream creates each child by lookahead
 * and lets it parse itself up to the matching end tag. Namespace state lives in xmlns attributes,
 * which GetCurrentNSURI resolves by walking ancestors; SetAttributeNS calls UpdatePrefix to keep
 * prefixes consistent. Serialization writes through the parser's output codec, which GetInnerXML
 * and the canonical methods temporarily replace with a string codec, creating the parser if
 * absent.
 */
using System;
using SBUtils;
using SBXMLUtils;
using SBLists;
using SBStrUtils;
using SBXMLParser;
using SBXMLCore;
using SBXMLDefs;
using System.Runtime.CompilerServices;
using SBXMLCharsets;

namespace SBXMLCore
{
	public class TElXMLDOMElement : TElXMLDOMNode
	{
		/// <summary>
		/// DOM node-type codes, compared against NodeType when walking siblings and ancestors.
		/// </summary>
		private const int ntElement = 1;
		private const int ntText = 3;
		private const int ntCDATASection = 4;
		private const int ntEntityReference = 5;
		private const int ntProcessingInstruction = 7;
		private const int ntComment = 8;
		private const int ntDocument = 9;

		/// <summary>
		/// Holds the local name once parsing finishes; during ParseFromStream it briefly holds the
		/// full qualified name, including any prefix.
		/// </summary>
		protected internal string fNamespaceURI;
		protected internal string fNodeName;
		protected internal string fPrefix;
		/// <summary>
		/// Both ends of the child list; children are linked through NextSibling, and ClearChilds,
		/// SetInnerXML and SetTextContent reset or empty them.
		/// </summary>
		protected internal TElXMLDOMNode fFirstChild;
		protected internal TElXMLDOMNode fLastChild;
		/// <summary>
		/// Created on first GetChildNodes call and cached; Destroy frees it.
		/// </summary>
		protected internal TElXMLDOMNodeList fChildNodes;
		protected internal TElXMLDOMNamedNodeMap fAttributes;
		/// <summary>
		/// When true, UpdatePrefix returns at once, so a batch of SetAttributeNS calls made during
		/// canonical output does not rewrite prefixes halfway through.
		/// </summary>
		protected internal bool fDisablePrefixUpdate;
		/// <summary>
		/// Set by __exc_filterNS on the working clone; it stops InternalSaveToStream adding
		/// declarations, stops an empty declaration counting as redundant, and routes the canonical
		/// overload to its no-clone path.
		/// </summary>
		protected internal bool fExclCanon;
		
		protected internal override int GetNodeType()
		{
			int Result = 1;
			
			return Result;
		}
		
		protected internal override string GetLocalName()
		{
			string Result = fNodeName;
			
			return Result;
		}
		
		protected internal override string GetNodeName()
		{
			string Result = default;
			
			// Joins prefix and local name, e.g. prefix "ds" and name "Sig" give "ds:Sig"; an empty
			// prefix yields the bare name.
			if (SBStrUtils.__Global.StringIsEmpty(fPrefix))
			{
				Result = fNodeName;
			}
			else
			{
				Result = fPrefix + ":" + fNodeName;
			}
			
			return Result;
		}

		protected internal override string GetPrefix()
		{
			string Result = fPrefix;
			
			return Result;
		}
		
		protected internal override string GetNamespaceURI()
		{
			string Result = fNamespaceURI;
			
			return Result;
		}
		
		protected internal override TElXMLDOMNode GetFirstChild()
		{
			TElXMLDOMNode Result = fFirstChild;
			
			return Result;
		}
		
		protected internal override TElXMLDOMNode GetLastChild()
		{
			TElXMLDOMNode Result = fLastChild;
			
			return Result;
		}
		
		protected internal override void SetFirstChild(TElXMLDOMNode Node)
		{
			fFirstChild = Node;
		}
		
		protected internal override void SetLastChild(TElXMLDOMNode Node)
		{
			fLastChild = Node;
		}
		
		protected internal override void ClearChilds()
		{
			// The base class clears its own child state first; the end pointers are then nulled
			// here so they cannot point at removed nodes.
			base.ClearChilds();
			fFirstChild = null;
			fLastChild = null;
		}
		
		protected internal override TElXMLDOMNodeList GetChildNodes()
		{
			if (fChildNodes == null)
			{
				// The "*" filter makes the list cover every child of this element.
				fChildNodes = new TElXMLDOMNodeList(this, "*", false);
			}
			
			TElXMLDOMNodeList Result = fChildNodes;
			
			return Result;
		}
		
		/// <summary>
		/// Names start empty and the child pointers start null; the attribute map is bound to both
		/// the owner document and this element.
		/// </summary>
		protected internal TElXMLDOMElement(TElXMLDOMDocument aOwner) : base(aOwner)
		{
			fNodeName = SBXMLDefs.__Global.EmptyXMLString;
			fPrefix = SBXMLDefs.__Global.EmptyXMLString;
			fNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
			fAttributes = new TElXMLDOMNamedNodeMap(aOwner, this);
			fDisablePrefixUpdate = false;
			fExclCanon = false;
			
			fFirstChild = null;
			fLastChild = null;
			fChildNodes = null;
		}
		
		/// <summary>
		/// Reads child content from the current parser position until the end tag that matches this
		/// element, or until the stream ends.
		/// </summary>
		protected internal void ParseInnerXMLFromStream(short Mode)
		{
			TElXMLDOMElement __self = this;
			
			TElXMLDOMNode a;
			
			string s = null;
			try
			{
				a = null;
				while (!__self.Parser().sEOF())
				{
					// Saved before the lookahead so the chosen child can reparse from the start of
					// its own markup.
					int p = (int)(__self.Parser().LastPos);
					// Each code returned here selects the node kind built below; code 7 is handled
					// as an end tag, and anything unlisted falls through to a text node.
					int type = __self.Parser().CheckForMulti(new int[] { 7, 8, 9, 10, 3, 4 }, false);
					if (type == 7)
					{
						// A missing end-tag name ends the method without raising.
						if (!__self.Parser().GetNMtok(ref s))
							return;
						
						// fNodeName still holds the qualified name at this point, because
						// ParseFromStream splits off the prefix only after this call;
						// "<a:b>…</a:b>" therefore compares "a:b" with "a:b".
						if (fNodeName != s)
						{
							__self.Parser().RaiseExc("TElXMLDOMElement: closing tag name mismatch: [" + fNodeName + "] vs [" + s + "]");
						}
						__self.Parser().SkipBlank();
						if (!__self.Parser().CheckFor(">", false))
						{
							__self.Parser().RaiseExc("TElXMLDOMElement: \">\" expected");
						}
						
						return;
					}
					else if (type == 8)
					{
						// The placeholder names are replaced when the new node parses its own
						// markup.
						a = fOwnerDocument.CreateProcessingInstruction(" ", "");
					}
					else if (type == 9)
					{
						a = fOwnerDocument.CreateCDATASection("");
					}
					else if (type == 10)
					{
						a = fOwnerDocument.CreateComment("");
					}
					else if (type == 3)
					{
						a = fOwnerDocument.CreateEntityReference(" ");
					}
					else if (type == 4)
					{
						a = fOwnerDocument.CreateElementNS("", " ");
					}
					else
					{
						a = fOwnerDocument.CreateTextNode("");
					}
					// Appended before parsing, so a child element can reach this element's xmlns
					// declarations through ParentNode when it resolves its prefix.
					AppendChild(a);

					// Rewinds to the start of the token; NextChar reloads the current character,
					// so the child sees its markup from the first character.
					__self.Parser().sPos = p;
					__self.Parser().NextChar();

					// A child that fails to parse stops the loop; control then falls through to
					// the end-of-stream check.
					if (!a.SafeParseFromStream(Mode, false))
					{
						break;
					}
				}
				
				// Reached when the stream ends without an end tag, as when SetInnerXML parses a
				// bare fragment; any unconsumed trailing input becomes a final text node.
				if (__self.Parser().sEOF() && (!__self.Parser().FLastCharUsed))
				{
					a = fOwnerDocument.CreateTextNode("");
					AppendChild(a);
					
					if (!a.SafeParseFromStream(Mode, false))
					{
						__self.Parser().RaiseExc("TElXMLDOMElement: parsing error");
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
		}

		/// <summary>
		/// Parses a whole element from its "&lt;" onward, or, with aReload, parses it again from
		/// the position recorded on the first pass; returns false when no "&lt;" is present.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			TElXMLDOMElement __self = this;

			TElXMLDOMAttr NewAttr;
			
			string S = null;
			
			
			int i;
			bool EmptyElementFlag;
			bool Result = false;
			
			if (aReload)
			{
				// Reload jumps back to where the first parse started, which the non-reload branch
				// records below.
				__self.Parser().sPos = fPosInStream;
				__self.Parser().NextChar();
			}
			else
			{
				fPosInStream = (int)(__self.Parser().LastPos);
			}
			
			try
			{
				EmptyElementFlag = false;
				// Input not starting with "<" returns false without raising.
				if (__self.Parser().CheckFor("<", false))
				{
					if (!__self.Parser().GetNMtok(ref S))
					{
						return Result;
					}

					fNodeName = S;
					// A reload does not rebuild the attribute list; each existing attribute
					// reparses from its own recorded position, and the children reload on their
					// own.
					if (aReload)
					{
						if (!ReloadChildrenFromStream(Mode))
						{
							__self.Parser().RaiseExc("Can't reload children of \"" + fNodeName + "\"");
						}
						
						for (int stop1 = fAttributes.Count - 1, i1 = 0; i1 <= stop1; i1 += 1)
						{
							NewAttr = fAttributes.get_ItemDefault(i1) as TElXMLDOMAttr;

								NewAttr.ParseFromStream(Mode, true);
						}
					}
					else
					{
						// Reads attributes one by one until the start tag closes with ">" or "/>".
						while (true)
						{
							__self.Parser().SkipBlank();

							if (__self.Parser().sEOF())
							{
								__self.Parser().RaiseExc("TElXMLDOMElement: premature end of stream");
							}
							
							// "/>" needs its own test: at "/" the ">" test fails and the
							// name-start check below would raise.
							if (__self.Parser().CheckFor("/>", false))
							{
								EmptyElementFlag = true;
								break;
							}
							else if (__self.Parser().CheckFor(">", false))
							{
								break;
							}
							
							if (!__Global.isXMLnmtok1(__self.Parser().Last))
							{
								__self.Parser().RaiseExc("TElXMLDOMElement: name expected");
							}
							
							// A placeholder attribute that fills in its own name and value; if it
							// fails to parse, attribute reading stops.
							NewAttr = fOwnerDocument.CreateAttributeNS("", " ");

							if (!NewAttr.SafeParseFromStream(Mode, false))
							{
								break;
							}
							
							__self.Attributes.SetNamedItemNS(NewAttr);
						}
						
						// Runs only after every attribute is read, so a declaration written later
						// in the same tag still counts: in <e a:x="1" xmlns:a="u">, attribute a:x
						// resolves to "u".
						for (int stop2 = __self.Attributes.Count - 1, i2 = 0; i2 <= stop2; i2 += 1)
						{
							NewAttr = fAttributes.get_ItemDefault(i2) as TElXMLDOMAttr;

							if (((NewAttr.Prefix != null) ? NewAttr.Prefix.Length : 0) > 0 && NewAttr.Prefix != "xmlns")
								NewAttr.fNamespaceURI = __self.GetCurrentNSURI(NewAttr.Prefix);
						}

						if (!EmptyElementFlag)
						{
							__self.ParseInnerXMLFromStream(Mode);
						}
					}
					// The split into prefix and local name waits until the children are parsed,
					// since the end-tag check compares against the qualified name.
					fPrefix = __Global.XMLGetPrefix(fNodeName);
					fNodeName = __Global.XMLGetLocalName(fNodeName);
					fNamespaceURI = __self.GetCurrentNSURI(fPrefix);
					
					// Together with fPosInStream this records the span of markup the element took
					// up.
					fLenInStream = (int)(__self.Parser().LastPos - fPosInStream);
					
					Result = true;
				}
				else
				{
					Result = false;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
			}
			return Result;
		}

		/// <summary>
		/// Writes the element through the parser's output codec; aMethod selects the plain form (0
		/// or 5) or the sorted form used for every other value.
		/// </summary>
		protected internal override void InternalSaveToStream(short aMethod)
		{
			TElXMLDOMElement __self = this;
			
			string s = null;
			// Unless exclusive, first adds any xmlns declaration needed so that the prefix of the
			// element and of each prefixed attribute maps to its stored URI; this alters the
			// element being written.
			if (!fExclCanon)
			{
				if (__self.GetCurrentNSURI(fPrefix) != fNamespaceURI)
					__self.SetAttributeNS("", "xmlns:" + fPrefix, fNamespaceURI);
				try
				{
					for (int stop3 = fAttributes.Count - 1, i3 = 0; i3 <= stop3; i3 += 1)
					{
						TElXMLDOMAttr attr = fAttributes.get_ItemDefault(i3) as TElXMLDOMAttr;
						s = attr.Prefix;
						// Adds a declaration only when the prefix is non-empty, is not "xmlns",
						// resolves to a different URI, and has no declaration on this element yet.
						if (((s != null) ? s.Length : 0) > 0 && s != "xmlns" && __self.GetCurrentNSURI(s) != attr.NamespaceURI && !__self.HasAttribute("xmlns:" + s))
							__self.SetAttributeNS("", "xmlns:" + s, attr.NamespaceURI);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref s);
				}
			}
			
			// Plain form: attributes keep their stored order, and an element with no children is
			// written as "<name/>".
			if ((aMethod == 0) || (aMethod == 5))
			{
				__self.Parser().Write('<');
				__self.Parser().Write(GetNodeName());

				for (int stop4 = fAttributes.Count - 1, i4 = 0; i4 <= stop4; i4 += 1)
				{
					__self.Parser().Write(' ');
					(fAttributes.get_ItemDefault(i4) as TElXMLDOMAttr).SafeSaveToStream(aMethod);
				}
				
				// Children are written in sibling order, and each writes its own markup.
				if (HasChildNodes())
				{
					__self.Parser().Write('>');
					TElXMLDOMNode i = fFirstChild;
					while(i != null)
					{
						i.SafeSaveToStream(aMethod);
						i = i.NextSibling;
					}
					__self.Parser().Write("</");
					__self.Parser().Write(GetNodeName());
					__self.Parser().Write('>');
				}
				else
				{
					__self.Parser().Write("/>");
				}
			}
			else
			{
				__self.Parser().Write('<');
				__self.Parser().Write(GetNodeName());
				
				// L2 holds every attribute to be written; l2 holds only the default attributes
				// created here, which this method must free.
				ArrayList L2 = new ArrayList(), l2 = new ArrayList();
				try
				{
					for (int stop5 = fAttributes.Count - 1, i5 = 0; i5 <= stop5; i5 += 1)
					{
						L2.Add(fAttributes.get_ItemDefault(i5));
					}
					// Attribute defaults from the document type are made real when their element
					// name matches fNodeName and the element lacks that attribute; each entry
					// supplies element name, attribute name and value.
					if (fOwnerDocument.DocumentType != null)
					{
						ArrayList l_attrs = fOwnerDocument.DocumentType.fDefAttrs;
						for (int stop6 = l_attrs.Count - 1, i6 = 0; i6 <= stop6; i6 += 1)
						{
							if ((fNodeName == ((l_attrs[i6] as tRandomData2).s1)) && (!__self.HasAttribute((l_attrs[i6] as tRandomData2).s2)))
							{
								TElXMLDOMAttr atr = fOwnerDocument.CreateAttribute((l_attrs[i6] as tRandomData2).s2);
								atr.Value = ((l_attrs[i6] as tRandomData2).s3);
								L2.Add(atr);
								l2.Add(atr);
							}
						}
					}
					
					// TAttCmp sets the output order of the merged list, defaults included.
					L2.Sort(new TAttCmp());
					
					int i2 = L2.Count;
					for (int stop7 = i2, i7 = 1; i7 <= stop7; i7 += 1)
					{
						TElXMLDOMAttr atr = L2[i7-1] as TElXMLDOMAttr;
						// A namespace declaration is skipped when the nearest ancestor already
						// declares the same name with the same value.
						if (atr.Prefix == "xmlns")
						{
							if (IsNSDeclarationRedundant(atr.GetNodeName(), atr.NodeValue))
							{
								continue;
							}
						}
						
						__self.Parser().Write(' ');
						atr.SafeSaveToStream(aMethod);
					}
					
					// Only the temporary default attributes are freed; attributes owned by the map
					// stay alive.
					for (int stop8 = l2.Count - 1, i8 = 0; i8 <= stop8; i8 += 1)
					{
						(l2[i8] as TElXMLDOMAttr).Free();
						l2[i8] = null;
					}
				}
				finally
				{
					// FreeAndNil takes an object by reference, so each list passes through a
					// temporary and is cast back.
					object __temp0 = l2;
					SBUtils.__Global.FreeAndNil(ref __temp0);
					l2 = (ArrayList)__temp0;
					__temp0 = L2;
					SBUtils.__Global.FreeAndNil(ref __temp0);
					L2 = (ArrayList)__temp0;
				}
				
				// This form always writes an explicit end tag, so an element with no children
				// comes out as "<a></a>".
				__self.Parser().Write('>');
				if (HasChildNodes())
				{
					TElXMLDOMNode i = fFirstChild;
					while(i != null)
					{
						i.SafeSaveToStream(aMethod);
						i = i.NextSibling;
					}
				}
				__self.Parser().Write("</");
				__self.Parser().Write(GetNodeName());
				__self.Parser().Write('>');
			}
		}

		/// <summary>
		/// Makes the prefix match the namespace URI, or takes the URI from the prefix, for this
		/// element and its non-declaration attributes, then recurses into child elements when Deep
		/// is set.
		/// </summary>
		protected internal void UpdatePrefix(bool Deep)
		{
			TElXMLDOMElement __self = this;
			
			TElXMLDOMNode a;
			TElXMLDOMElement e;
			TElXMLDOMAttr at;
			
			string ss = null, s = null;
			if (fDisablePrefixUpdate)
				return ;
			
			// The URI that the current prefix resolves to in scope; it is compared with the stored
			// URI below.
			string sss = __self.GetCurrentNSURI(fPrefix);
			try
			{
				// A stored URI that the prefix no longer resolves to needs a new prefix; when no
				// URI is stored, or it already matches, the else branch adopts the in-scope URI
				// instead.
				if (((fNamespaceURI != null) ? fNamespaceURI.Length : 0) > 0 && sss != fNamespaceURI)
				{
					// The empty prefix looks up the attribute named "xmlns:", the form
					// SetAttributeNS and RemoveAttribute use for the default declaration; if that
					// default maps to the URI, the prefix is dropped.
					if (__self.GetCurrentNSURI("") == fNamespaceURI)
					{
						fPrefix = "";
					}
					else
					{
						a = this;
						s = fPrefix;
						// Searches this element, then its ancestors, for an xmlns:p declaration
						// with the wanted URI that is also not overridden nearer this element; if
						// none is found the prefix is left unchanged.
						while (a != null && a.NodeType == ntElement)
						{
							ss = "";
							bool ok = false;
							e = a as TElXMLDOMElement;
							for (int i = 0, stop9 = e.fAttributes.Count - 1; i <= stop9; i += 1)
							{
								if ((e.fAttributes.get_ItemDefault(i).Prefix == "xmlns") && (e.fAttributes.get_ItemDefault(i).NodeValue == fNamespaceURI) && ((__self.GetCurrentNSURI(e.fAttributes.get_ItemDefault(i).LocalName)) == fNamespaceURI))
								{
									ss = e.fAttributes.get_ItemDefault(i).LocalName;
									ok = true;
									break;
								}
							}
							if (ok)
							{
								s = ss;
								break;
							}

							a = a.ParentNode;
						}

						fPrefix = s;
					}
				}
				else
				{
					// E.g. an element with prefix "a" and no URI, under xmlns:a="u", receives "u".
					fNamespaceURI = sss;
				}
				
				for (int stop10 = __self.fAttributes.Count - 1, i10 = 0; i10 <= stop10; i10 += 1)
				{
					at = __self.fAttributes.get_ItemDefault(i10) as TElXMLDOMAttr;

					// Covers unprefixed attributes and attributes with any prefix other than
					// "xmlns"; namespace declarations are never touched.
					if (((at.fPrefix == null) ? 0 : at.fPrefix.Length) == 0 || ((at.fPrefix != null) ? at.fPrefix.Length : 0) > 0 && at.fPrefix != "xmlns")
					{
						s = at.fPrefix;
						// An unprefixed attribute counts as having no in-scope URI, so one that
						// carries a URI is given a declared prefix if one is found, and one
						// without a URI keeps "".
						if (((s != null) ? s.Length : 0) > 0)
						{
							sss = __self.GetCurrentNSURI(s);
						}
						else
						{
							sss = "";
						}
						
						if (((at.fNamespaceURI != null) ? at.fNamespaceURI.Length : 0) > 0 && sss != at.fNamespaceURI)
						{
							a = this;
							while (a != null && a.NodeType == ntElement)
							{
								ss = "";
								bool ok = false;
								e = a as TElXMLDOMElement;
								for (int i11 = 0, stop11 = e.fAttributes.Count - 1; i11 <= stop11; i11 += 1)
								{
									if ((e.fAttributes.get_ItemDefault(i11).Prefix == "xmlns") && ((e.fAttributes.get_ItemDefault(i11).LocalName != null) ? e.fAttributes.get_ItemDefault(i11).LocalName.Length : 0) > 0 && e.fAttributes.get_ItemDefault(i11).NodeValue == fAttributes.get_ItemDefault(i10).NamespaceURI && __self.GetCurrentNSURI(e.fAttributes.get_ItemDefault(i11).LocalName) == at.fNamespaceURI)
									{
										ss = e.fAttributes.get_ItemDefault(i11).LocalName;
										ok = true;
										break;
									}
								}
								if (ok)
								{
									s = ss;
									break;
								}

								a = a.ParentNode;
							}

							at.fPrefix = s;
						}
						else
						{
							at.fNamespaceURI = sss;
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref ss);
				SBUtils.__Global.ReleaseString(ref s);
				SBUtils.__Global.ReleaseString(ref sss);
			}
			
			// Children are updated after this element, so they resolve against the prefixes just
			// set.
			if (Deep)
			{
				a = __self.FirstChild;
				while(a != null)
				{
					if (a.NodeType == ntElement)
					{
						(a as TElXMLDOMElement).UpdatePrefix(true);
					}
					a = a.NextSibling;
				}
			}
		}
		
		protected internal override TElXMLDOMNamedNodeMap GetAttributes()
		{
			TElXMLDOMNamedNodeMap Result = fAttributes;
			
			return Result;
		}
		
		/// <summary>
		/// Serializes every child in the plain form into a temporary string codec and returns the
		/// collected text; an element with no children gives "".
		/// </summary>
		protected internal string GetInnerXML()
		{
			TElXMLDOMElement __self = this;
			
			TElXMLStringCodec enc;
			TElXMLDOMNode t, tc;
			
			string Result = default;

			if (!HasChildNodes())
			{
				Result = "";
				return Result;
			}
			
			// A parser created here stays on the owner document afterwards.
			if (fOwnerDocument.fParser == null)
				fOwnerDocument.fParser = new TElXMLParser(__self.OwnerDocument, false, "", true);
			
			enc = new TElXMLStringCodec();
			
			try
			{
				fOwnerDocument.fParser.fOEnc = enc;
				for (t = fFirstChild; t != null; t = t.NextSibling)
				{
					// Each child is cloned and the clone is serialized, so any declarations
					// InternalSaveToStream adds land on the clone; the clone is then freed.
					tc = t.CloneNode(true);
					try
					{
						tc.InternalSaveToStream(0);
					}
					finally
					{
						object __temp1 = tc;
						SBUtils.__Global.FreeAndNil(ref __temp1);
						tc = (TElXMLDOMNode)__temp1;
					}
				}
				Result = enc.Data;
			}
			finally
			{
				// The output codec is detached in finally, so the shared parser never keeps a
				// reference to the freed codec.
				fOwnerDocument.fParser.fOEnc = null;
				object ahd = enc;
				SBUtils.__Global.FreeAndNil(ref ahd);
				enc = (TElXMLStringCodec)ahd;
			}

			return Result;
		}

		/// <summary>
		/// Replaces all children with nodes parsed from Value by pointing the document's input at a
		/// string codec, parsing from position 0, then restoring the previous codec, position and
		/// parser.
		/// </summary>
		protected internal void SetInnerXML(string Value)
		{
			TElXMLDOMElement __self = this;
			
			TElXMLDOMNode nxt, t;
			TElXMLCodec enc;
			TElXMLStringCodec sc;
			
			bool f = false;
			int p = 0;
			
			object tf;
			
			// Children are freed directly and the end pointers reset afterwards; RemoveChild is
			// not used here.
			if (HasChildNodes())
			{
				t = fFirstChild;
				while (t != null)
				{
					nxt = t.NextSibling;
					tf = t;
					SBUtils.__Global.FreeAndNil(ref tf);
					t = (TElXMLDOMNode)tf;
					t = nxt;
				}
				fFirstChild = null;
				fLastChild = null;
			}
			
			// A null or empty Value leaves the element with no children.
			if (((Value != null) ? Value.Length : 0) == 0)
				return ;
			
			// f records whether the parser was created here, so only such a parser is freed at the
			// end.
			if (fOwnerDocument.fParser == null)
			{
				fOwnerDocument.fParser = new TElXMLParser(__self.OwnerDocument, false, "", true);
				f = true;
			}
			else
				f = false;
			
			p = 0;
			
			enc = fOwnerDocument.fEnc;
			sc = new TElXMLStringCodec();
			
			try
			{
				sc.Data = Value;
				// Saves the parser position so parsing of the outer document can resume after the
				// fragment.
				p = (int)(__self.Parser().LastPos);
				fOwnerDocument.fEnc = sc;
				__self.Parser().fDocEnc = sc;
				__self.Parser().sPos = 0;
				__self.Parser().NextChar();
				__self.ParseInnerXMLFromStream(7);
			}
			finally
			{
				fOwnerDocument.fEnc = enc;
				__self.Parser().fDocEnc = enc;
				tf = sc;
				SBUtils.__Global.FreeAndNil(ref tf);
				sc = (TElXMLStringCodec)tf;
				// The old position is restored only when an input codec existed before the swap.
				if (enc != null)
				{
					__self.Parser().sPos = p;
					__self.Parser().NextChar();
				}
				
				if (f)
				{
					tf = fOwnerDocument.fParser;
					SBUtils.__Global.FreeAndNil(ref tf);
					fOwnerDocument.fParser = (TElXMLParser)tf;
				}
			}
		}

		protected internal string GetTextContent()
		{
			TElXMLDOMElement __self = this;
			// Text content is InnerText with no separator, so the text of nested elements is
			// joined directly.
			string Result = __self.InnerText("");
			
			return Result;
		}
		
		protected internal void SetTextContent(string Value)
		{
			// Children are removed from the end until the list is empty, then one text child is
			// added for Value.
			while (fLastChild != null)
				RemoveChild(fLastChild);
			
			SBXMLUtils.__Global.AddTextToXMLElement(Value, this);
		}
		
		/// <summary>
		/// Frees the cached child list and the attribute map and releases the name strings, then
		/// lets the base class finish.
		/// </summary>
		public override void Destroy()
		{
			object o;
			if (fChildNodes != null)
			{
				o = fChildNodes;
				SBUtils.__Global.FreeAndNil(ref o);
				fChildNodes = (TElXMLDOMNodeList)o;
			}
			
			o = fAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			fAttributes = (TElXMLDOMNamedNodeMap)o;

			SBUtils.__Global.ReleaseString(ref fNamespaceURI);
			SBUtils.__Global.ReleaseString(ref fPrefix);
			SBUtils.__Global.ReleaseString(ref fNodeName);
			
			base.Destroy();
		}

		/// <summary>
		/// Builds a new element owned by aCloneOwner with the same name, prefix and URI and a clone
		/// of every attribute, skipping null entries; children are copied only when Deep is set.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMElement __self = this;

			TElXMLDOMNode Result = new TElXMLDOMElement(aCloneOwner);

			(Result as TElXMLDOMElement).fPrefix = fPrefix;
			(Result as TElXMLDOMElement).fNamespaceURI = fNamespaceURI;
			(Result as TElXMLDOMElement).fNodeName = fNodeName;
			TElXMLDOMNode i;
			for (int stop12 = fAttributes.Count - 1, i12 = 0; i12 <= stop12; i12 += 1)
			{
				i = fAttributes.get_ItemDefault(i12);
				if (i != null)
				{
					(Result as TElXMLDOMElement).fAttributes.Add(i.CloneNode(true, aCloneOwner));
				}
			}

			if (Deep)
			{
				__self.CloneChildren(Result, aCloneOwner);
			}

			return Result;
		}
		
		/// <summary>
		/// Removes the first attribute whose qualified name matches, freeing it; "xmlns" is looked
		/// up as "xmlns:", the name the default declaration is matched under.
		/// </summary>
		public void RemoveAttribute(string aName)
		{
			string a;
			if (aName == "xmlns")
			{
				a = "xmlns:";
			}
			else
			{
				a = aName;
			}

			for (int stop13 = fAttributes.Count - 1, i13 = 0; i13 <= stop13; i13 += 1)
			{
				if (fAttributes.get_ItemDefault(i13).NodeName == a)
				{
					TElXMLDOMNode attr = fAttributes.get_ItemDefault(i13);
					attr.Free();
					fAttributes.RemoveAt(i13);
					// Later attributes move down one slot, so their fRelativeIndex is decreased to
					// stay equal to their position.
					for (int stop14 = fAttributes.Count - 1, i14 = i13; i14 <= stop14; i14 += 1)
						fAttributes.get_ItemDefault(i14).fRelativeIndex -= 1;
					break;
				}
			}
		}
		
		/// <summary>
		/// Matches on the qualified name and returns the first hit, or null.
		/// </summary>
		public TElXMLDOMAttr GetAttributeNode(string aName)
		{
			TElXMLDOMAttr Result = null;

			for (int stop15 = fAttributes.Count - 1, i15 = 0; i15 <= stop15; i15 += 1)
			{
				if (fAttributes.get_ItemDefault(i15).NodeName == aName)
				{
					Result = fAttributes.get_ItemDefault(i15) as TElXMLDOMAttr;
					break;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Replaces a same-named attribute in place and returns it without freeing it, its index
		/// reset to 0; otherwise appends aNewAttr and returns null.
		/// </summary>
		public TElXMLDOMAttr SetAttributeNode(TElXMLDOMAttr aNewAttr)
		{
			TElXMLDOMAttr Result = default;
			for (int stop16 = fAttributes.Count - 1, i16 = 0; i16 <= stop16; i16 += 1)
			{
				if (fAttributes.get_ItemDefault(i16).NodeName == aNewAttr.NodeName)
				{
					Result = fAttributes.get_ItemDefault(i16) as TElXMLDOMAttr;
					fAttributes.set_ItemDefault(i16, aNewAttr);
					aNewAttr.fRelativeIndex = i16;
					Result.fRelativeIndex = 0;
					return Result;
				}
			}

			aNewAttr.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(aNewAttr);
			Result = null;

			return Result;
		}

		/// <summary>
		/// Matches by reference; the removed attribute is returned unfreed with its index reset, or
		/// null when it is not in the map.
		/// </summary>
		public TElXMLDOMAttr RemoveAttributeNode(TElXMLDOMAttr aOldAttr)
		{
			TElXMLDOMAttr Result = null;

			for (int stop17 = fAttributes.Count - 1, i17 = 0; i17 <= stop17; i17 += 1)
			{
				TElXMLDOMNode tmpnode;
				if ((tmpnode = fAttributes.get_ItemDefault(i17)) == aOldAttr)
				{
					fAttributes.RemoveAt(i17);
					Result = tmpnode as TElXMLDOMAttr;
					for (int stop18 = fAttributes.Count - 1, i18 = i17; i18 <= stop18; i18 += 1)
						fAttributes.get_ItemDefault(i18).fRelativeIndex -= 1;
					Result.fRelativeIndex = 0;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// A new list is built on every call; the two overloads differ only in the Deep flag they
		/// pass through.
		/// </summary>
		public TElXMLDOMNodeList GetElementsByTagName(string aName)
		{
			TElXMLDOMNodeList Result = new TElXMLDOMNodeList(this, aName, false, false, false);

			return Result;
		}

		public TElXMLDOMNodeList GetElementsByTagName(string aName, bool Deep)
		{
			TElXMLDOMNodeList Result = new TElXMLDOMNodeList(this, aName, false, Deep, false);
			
			return Result;
		}

		/// <summary>
		/// True when the element has at least one attribute, namespace declarations included.
		/// </summary>
		public override bool HasAttributes()
		{
			bool Result = fAttributes.Count > 0;
			
			return Result;
		}
		
		/// <summary>
		/// With no reference node given, the parent is used as the context for inherited
		/// declarations.
		/// </summary>
		public override string GetOuterXMLCanonical(short aMethod)
		{
			TElXMLDOMElement __self = this;

			string Result = __self.GetOuterXMLCanonical(aMethod, __self.ParentNode);
			
			return Result;
		}

		public override string GetOuterXMLCanonical(short aMethod, string InclNSPrefixList)
		{
			TElXMLDOMElement __self = this;

			string Result = __self.GetOuterXMLCanonical(aMethod, InclNSPrefixList, __self.ParentNode);
			
			return Result;
		}
		
		/// <summary>
		/// Canonical output for every method except 3 and 4, which go to the prefix-list overload
		/// with an empty list.
		/// </summary>
		public string GetOuterXMLCanonical(short aMethod, TElXMLDOMNode ReferenceNode)
		{
			TElXMLDOMElement __self = this;

			TElXMLStringCodec enc; // string encoding handler
			
			TElXMLDOMNode t; // temporary node
			TElXMLDOMElement e2, td;
			TElXMLDOMAttr a;
			
			ArrayList def_list;
			
			string ss = null;

			string Result = default;
			if ((aMethod == 3) || (aMethod == 4))
			{
				Result = GetOuterXMLCanonical(aMethod, "");
				return Result;
			}

			// An explicit null reference node also falls back to the parent.
			if (ReferenceNode == null)
			{
				ReferenceNode = __self.ParentNode;
			}
			
			if (fOwnerDocument.fParser == null)
				fOwnerDocument.fParser = new TElXMLParser(__self.OwnerDocument, false, "", true);
			
			enc = new TElXMLStringCodec();
			
			try
			{
				fOwnerDocument.fParser.fOEnc = enc;
				// In the non-exclusive case this adds the needed declarations to this element and
				// its descendants themselves, not to a copy.
				if (!fExclCanon)
					__xdoc_resolveNS(this, true);
				
				// For methods 0 and 5 a deep clone gets its declarations with prefix updates
				// switched off, then a single deep UpdatePrefix pass runs before the clone is
				// written and freed.
				if ((aMethod == 0) || (aMethod == 5))
				{
					td = __self.CloneNode(true) as TElXMLDOMElement;
					try
					{
						td.fDisablePrefixUpdate = true;
						__xdoc_resolveNS(td, true);
						td.fDisablePrefixUpdate = false;
						td.UpdatePrefix(true);
						td.InternalSaveToStream((short)(aMethod));
					}
					finally
					{
						object __temp2 = td;
						SBUtils.__Global.FreeAndNil(ref __temp2);
						td = (TElXMLDOMElement)__temp2;
					}
				}
				else
				{
					// For the other non-exclusive methods, the clone takes in the declarations and
					// xml:* attributes inherited from the reference node and its ancestors, so
					// that it reads the same when written on its own.
					if (!fExclCanon)
					{
						td = __self.CloneNode(true) as TElXMLDOMElement;
						td.fDisablePrefixUpdate = true;
						
						string XmlNSURI = "";
						string XmlLang = "";
						string XmlSpace = "";
						try
						{
							t = ReferenceNode;
							while (t != null && t.NodeType == ntElement)
							{
								e2 = t as TElXMLDOMElement;

								__xdoc_resolveNS(e2, false);
								for (int stop19 = e2.fAttributes.Count - 1, i19 = 0; i19 <= stop19; i19 += 1)
								{
									a = e2.fAttributes.get_ItemDefault(i19) as TElXMLDOMAttr;
									// A declaration is copied only if the clone lacks it, so the
									// nearest ancestor's binding of a prefix wins over farther
									// ones.
									if (a.Prefix == "xmlns" && td.GetAttributeNode(a.GetNodeName()) == null)
									{
										td.SetAttributeNS("", a.GetNodeName(), a.NodeValue);
									}
									else if (a.Prefix == "xml")
									{
										// Each of xml:base, xml:lang and xml:space keeps the
										// first, nearest, non-empty value found.
										if (a.LocalName == "base" && ((XmlNSURI != null) ? XmlNSURI.Length : 0) == 0)
											XmlNSURI = a.NodeValue;
										if (a.LocalName == "lang" && ((XmlLang != null) ? XmlLang.Length : 0) == 0)
											XmlLang = a.NodeValue;
										if (a.LocalName == "space" && ((XmlSpace != null) ? XmlSpace.Length : 0) == 0)
											XmlSpace = a.NodeValue;
									}
								}

								// Document-type defaults of each ancestor count as inherited too,
								// unless the ancestor or the clone already has that attribute.
								if (fOwnerDocument.DocumentType != null)
								{
									def_list = fOwnerDocument.DocumentType.fDefAttrs;
									for (int stop20 = def_list.Count - 1, i20 = 0; i20 <= stop20; i20 += 1)
									{
										if (e2.NodeName == (def_list[i20] as tRandomData2).s1 && !e2.HasAttribute((def_list[i20] as tRandomData2).s2) && !td.HasAttribute((def_list[i20] as tRandomData2).s2))
										{
											ss = __Global.XMLGetPrefix((def_list[i20] as tRandomData2).s2);
											if (ss == "xmlns")
											{
												td.SetAttributeNS("", (def_list[i20] as tRandomData2).s2, (def_list[i20] as tRandomData2).s3);
											}
											else if (ss == "xml")
											{
												ss = __Global.XMLGetLocalName((def_list[i20] as tRandomData2).s2);
												if (ss == "base" && ((XmlNSURI != null) ? XmlNSURI.Length : 0) == 0)
													XmlNSURI = (def_list[i20] as tRandomData2).s3;
												if (ss == "lang" && ((XmlLang != null) ? XmlLang.Length : 0) == 0)
													XmlLang = (def_list[i20] as tRandomData2).s3;
												if (ss == "space" && ((XmlSpace != null) ? XmlSpace.Length : 0) == 0)
													XmlSpace = (def_list[i20] as tRandomData2).s3;
											}
										}
									}
								}
								t = t.ParentNode;
							}

							// The collected xml:* values are set on the clone's root only, and
							// only where it lacks them.
							if (((XmlNSURI != null) ? XmlNSURI.Length : 0) > 0)
								__xdoc_stdAtt(td, false, "xml:base", XmlNSURI);

							if (((XmlLang != null) ? XmlLang.Length : 0) > 0)
								__xdoc_stdAtt(td, false, "xml:lang", XmlLang);

							if (((XmlSpace != null) ? XmlSpace.Length : 0) > 0)
								__xdoc_stdAtt(td, false, "xml:space", XmlSpace);

						}
						finally
						{
							SBUtils.__Global.ReleaseString(ref XmlNSURI);
							SBUtils.__Global.ReleaseString(ref XmlLang);
							SBUtils.__Global.ReleaseString(ref XmlSpace);
							SBUtils.__Global.ReleaseString(ref ss);
						}

						// Declarations for the clone's own prefixes are added once the inherited
						// ones are present, so ones already inherited are not added again;
						// prefixes are then updated in a single pass.
						__xdoc_resolveNS(td, true);
						td.fDisablePrefixUpdate = false;
						td.UpdatePrefix(true);

						t = null;
						// When the reference node is the document, comments and processing
						// instructions before the root element are written first and those after
						// it are written last, framing this element's output.
						if (ReferenceNode != null)
						{
							if (ReferenceNode.NodeType == ntDocument)
							{
								t = ReferenceNode.FirstChild;
								while (t != null && t.NodeType != ntElement)
								{
									if (t.NodeType == ntComment)
									{
										t.InternalSaveToStream((short)(aMethod));
									}
									else if (t.NodeType == ntProcessingInstruction)
									{
										t.InternalSaveToStream((short)(aMethod));
									}
									t = t.NextSibling;
								}
								if (t.NodeType == ntElement)
									t = t.NextSibling;
							}
						}

						// The clone is freed right after it is written; document-level nodes after
						// the root are written next.
						td.InternalSaveToStream((short)(aMethod));
						object tf = td;
						SBUtils.__Global.FreeAndNil(ref tf);
						td = (TElXMLDOMElement)tf;
						
						while (t != null)
						{
							if (t.NodeType == ntComment)
							{
								t.InternalSaveToStream((short)(aMethod));
							}
							else if (t.NodeType == ntProcessingInstruction)
							{
								t.InternalSaveToStream((short)(aMethod));
							}
							t = t.NextSibling;
						}
					}
					else
					{
						// Exclusive path: the prefix-list overload has already prepared this
						// element as a clone, so it is written directly without further namespace
						// changes.
						t = null;
						if (ReferenceNode != null)
						{
							if (ReferenceNode.NodeType == ntDocument)
							{
								t = ReferenceNode.FirstChild;
								while (t != null && t.NodeType != ntElement)
								{
									if (t.NodeType == ntComment)
									{
										t.InternalSaveToStream((short)(aMethod));
									}
									else if (t.NodeType == ntProcessingInstruction)
									{
										t.InternalSaveToStream((short)(aMethod));
									}
									t = t.NextSibling;
								}
								if (t.NodeType == ntElement)
									t = t.NextSibling;
							}
						}
						
						InternalSaveToStream((short)(aMethod));
						
						while (t != null)
						{
							if (t.NodeType == ntComment)
							{
								t.InternalSaveToStream((short)(aMethod));
							}
							else if (t.NodeType == ntProcessingInstruction)
							{
								t.InternalSaveToStream((short)(aMethod));
							}
							t = t.NextSibling;
						}
					}
				}
				
				// Everything written while enc was the output codec is returned as one string.
				Result = enc.Data;
			}
			finally
			{
				fOwnerDocument.fParser.fOEnc = null;
				object __temp3 = enc;
				SBUtils.__Global.FreeAndNil(ref __temp3);
				enc = (TElXMLStringCodec)__temp3;
			}

			return Result;
		}

		/// <summary>
		/// Exclusive form for methods 3 and 4: parses the inclusive prefix list, prepares a pruned
		/// clone, then writes it with method 1 (for 3) or 2 (for 4).
		/// </summary>
		public string GetOuterXMLCanonical(short aMethod, string InclNSPrefixList, TElXMLDOMNode ReferenceNode)
		{
			TElXMLDOMElement __self = this;

			// apply exc-c14n - create a copy, recursively remove all unused		
			// namespace attribs then sort remaining attribs and serialize		
			// to str

			const short ntElement = 1;

			string pr = null;
			string fp = null;
			TPrefixList pl = new TPrefixList();
			TElXMLDOMElement e2;
			int i, j;
			bool found;
			
			string Result = default;

			// Every other method is passed to the first overload.
			if ((aMethod != 3) && (aMethod != 4))
			{
				Result = __self.GetOuterXMLCanonical(aMethod, ReferenceNode);
				return Result;
			}

			if (ReferenceNode == null)
			{
				ReferenceNode = __self.ParentNode;
			}
			
			// step 0 -> parsing the InclNSPrefixList param
			try
			{
				pr = InclNSPrefixList;
				if (((pr != null) ? pr.Length : 0) == 0)
					pr = "";
				else
					pr = SBStrUtils.__Global.StringTrim(InclNSPrefixList);
				
				int k;
				// Sizes the array as one more than the number of spaces, an upper bound on the
				// token count; e.g. "#default a a" gives 3 slots.
				if (((pr != null) ? pr.Length : 0) > 0)
				{
					j = 1;
					for (int stop23 = ((pr != null) ? pr.Length : 0) - 1, i23 = 0; i23 <= stop23; i23 += 1)
						if (pr[i23] == ' ')
							j += 1;
				}
				else
					j = 0;

				pl.Prefixes = new string[j];
				if (((pr != null) ? pr.Length : 0) > 0)
				{
					k = 0;
					// The untrimmed list is split on spaces; empty tokens from repeated or leading
					// spaces are skipped.
					pr = InclNSPrefixList;
					while (pr.Length > 0)
					{
						for (i = 0; i <= pr.Length - 1; i++)
						{
							if (pr[i] == ' ')
							{
								break;
							}
						}
						fp = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(pr, 0, i - 0));
						pr = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(pr, i + 1));
						if (((fp != null) ? fp.Length : 0) == 0)
							continue;
						// "#default" stands for the default namespace and is stored as the empty
						// prefix.
						if (fp == "#default")
							fp = "";

						found = false;
						// Duplicate prefixes are dropped and the array is cut to k kept entries;
						// "#default a a" ends as "" and "a".
						for (i = 0; i <= k - 1; i++)
						{
							if (pl.Prefixes[i] == fp)
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							pl.Prefixes[k] = fp;
							k++;
						}
					}
					SBUtils.__Global.SetLength(ref pl.Prefixes, k);
				}

				// Works on a deep clone: __xdoc_filterNS first removes every namespace declaration
				// in it whose prefix is not in the list.
				e2 = __self.CloneNode(true) as TElXMLDOMElement;
				__xdoc_filterNS(ref pl, e2);
				// For each listed prefix the clone cannot resolve, the binding in scope at the
				// reference element is declared on the clone; an empty default declaration
				// (xmlns="") on the clone is removed instead.
				if (ReferenceNode != null)
				{
					if (ReferenceNode.NodeType == ntElement)
					{
						for (i = 0; i <= ((pl.Prefixes != null) ? pl.Prefixes.Length : 0) - 1; i++)
						{
							pr = e2.GetCurrentNSURI(pl.Prefixes[i]);
							if (((pr != null) ? pr.Length : 0) == 0)
							{
								if (((pl.Prefixes[i] != null) ? pl.Prefixes[i].Length : 0) == 0 && e2.GetAttributeNode("xmlns:" + pl.Prefixes[i]) != null)
								{
									e2.RemoveAttribute("xmlns:" + pl.Prefixes[i]);
								}
								else
								{
									fp = (ReferenceNode as TElXMLDOMElement).GetCurrentNSURI(pl.Prefixes[i]);
									if (((fp != null) ? fp.Length : 0) > 0)
									{
										e2.SetAttributeNS("", "xmlns:" + pl.Prefixes[i], fp);
									}
								}
							}
						}
					}
				}
			
				// Marks the whole clone exclusive and declares each prefix it uses that is not
				// listed and not already in scope.
				__exc_filterNS(ref pl, e2);
			
				try
				{
					// Because the clone is marked exclusive, the first overload writes it directly
					// without re-cloning.
					if (aMethod == 3)
						Result = e2.GetOuterXMLCanonical((short)(1), ReferenceNode);
					else
						Result = e2.GetOuterXMLCanonical((short)(2), ReferenceNode);
				}
				finally
				{
					object __temp4 = e2;
					SBUtils.__Global.FreeAndNil(ref __temp4);
					e2 = (TElXMLDOMElement)__temp4;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref pl.Prefixes);
				SBUtils.__Global.ReleaseString(ref pr);
				SBUtils.__Global.ReleaseString(ref fp);
			}

			return Result;
		}
		
		/// <summary>
		/// Joins the text of this element's text and CDATA children, entity references and child
		/// elements in document order; comments and processing instructions add nothing.
		/// </summary>
		public string InnerText(string Separator = "")
		{
			TElXMLDOMElement __self = this;
			
			TElXMLDOMNode child;
			string S_ = null;
			string S = null;

			string Result = "";
			try
			{
				for (child = __self.FirstChild; child != null; child = child.NextSibling)
				{
					if ((child.NodeType == ntText) || (child.NodeType == ntCDATASection))
					{
						// Character data that has not been loaded yet is read in before its Data
						// is used.
						if (!(child as TElXMLDOMCharacterData).Loaded)
							(child as TElXMLDOMCharacterData).ReloadData(4);
						
						Result += (child as TElXMLDOMCharacterData).Data;
					}
					else if (child.NodeType == ntEntityReference)
					{
						// The five predefined entities map to their characters; a value that
						// parses as a non-negative integer becomes the character with that code,
						// e.g. "65" gives "A"; any other name is kept as "&name;".
						switch (child.NodeValue)
						{
							case "apos":
								S_ = "'";
							    break;
							case "amp":
								S_ = "&";
							    break;
							case "lt":
								S_ = "<";
							    break;
							case "gt":
								S_ = ">";
							    break;
							case "quot":
								S_ = "\"";
							    break;
						    default:
								S_ = child.NodeValue;
								if (SBStrUtils.__Global.StrToIntDef(S_, -1) >= 0)
				                    S_ = new string((char)SBStrUtils.__Global.StrToInt(S_), 1);
				                else
									S_ = "&" + S_ + ";";

							    break;
						}
						
						Result += S_;
					}
					else if (child.NodeType == ntElement)
						Result = Result + Separator + (child as TElXMLDOMElement).InnerText(Separator) + Separator;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
				SBUtils.__Global.ReleaseString(ref S_);
			}

			return Result;
		}
		
		public string TextContent
		{
		    get
			{
				TElXMLDOMElement __self = this;
				return __self.GetTextContent();
			}
			set
			{
				TElXMLDOMElement __self = this;
				__self.SetTextContent(value);
			}
		}
		
		public string InnerXML
		{
		    get
			{
				TElXMLDOMElement __self = this;
				return __self.GetInnerXML();
			}
			set
			{
				TElXMLDOMElement __self = this;
				__self.SetInnerXML(value);
			}
		}

		/// <summary>
		/// Matches on the qualified name; an absent attribute and an empty value both return "".
		/// </summary>
		public string GetAttribute(string aName)
		{
			string Result = "";
			for (int stop24 = fAttributes.Count - 1, i24 = 0; i24 <= stop24; i24 += 1)
			{
				if (fAttributes.get_ItemDefault(i24).NodeName == aName)
				{
					Result = fAttributes.get_ItemDefault(i24).NodeValue;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// "xmlns" and prefixed names go through SetAttributeNS, a prefixed name taking the URI its
		/// prefix resolves to; an unprefixed name updates a matching attribute that has no
		/// namespace, or else appends a new one.
		/// </summary>
		public void SetAttribute(string aName, string aValue)
		{
			TElXMLDOMElement __self = this;
			
			TElXMLDOMAttr a;
			string P = null;
			

			if (aName == "xmlns")
			{
				__self.SetAttributeNS("", aName, aValue);
				return ;
			}

			P = __Global.XMLGetPrefix(aName);
			if (((P != null) ? P.Length : 0) > 0)
			{
				string NSURI = __self.GetCurrentNSURI(P);
				try
				{
					__self.SetAttributeNS(NSURI, aName, aValue);
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref P);
					SBUtils.__Global.ReleaseString(ref NSURI);
				}
				return ;
			}
			for (int stop25 = fAttributes.Count - 1, i25 = 0; i25 <= stop25; i25 += 1)
			{
				a = fAttributes.get_ItemDefault(i25) as TElXMLDOMAttr;
				if (a.NamespaceURI == "" && a.NodeName == aName)
				{
					a.NodeValue = aValue;
					return ;
				}
			}
			
			a = new TElXMLDOMAttr(fOwnerDocument);
			a.fNodeName = aName;
			// An empty name raises EXMLDOMSyntax before the attribute is added.
			if (((a.fNodeName != null) ? a.fNodeName.Length : 0) == 0)
				throw new EXMLDOMSyntax(725045, "SetAttribute w/ empty name");
			a.NodeValue = aValue;
			a.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(a);
		}

		/// <summary>
		/// Matches on namespace URI and local name; returns "" when nothing matches.
		/// </summary>
		public string GetAttributeNS(string aNSURI, string aName)
		{
			string Result = "";
			for (int stop26 = fAttributes.Count - 1, i26 = 0; i26 <= stop26; i26 += 1)
			{
				if (fAttributes.get_ItemDefault(i26).NamespaceURI == aNSURI && fAttributes.get_ItemDefault(i26).LocalName == aName)
				{
					Result = fAttributes.get_ItemDefault(i26).NodeValue;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Updates the value of an attribute with the same URI and qualified name, or adds a new
		/// one; in both cases UpdatePrefix then runs over this whole subtree.
		/// </summary>
		public void SetAttributeNS(string aNSURI, string aName, string aValue)
		{
			TElXMLDOMElement __self = this;
			
			TElXMLDOMAttr a;
			
			for (int stop27 = fAttributes.Count - 1, i27 = 0; i27 <= stop27; i27 += 1)
			{
				a = fAttributes.get_ItemDefault(i27) as TElXMLDOMAttr;
				// A bare "xmlns" is compared as "xmlns:", the name the default declaration is
				// matched under.
				if (a.NamespaceURI == aNSURI && a.NodeName == ((aName == "xmlns") ? "xmlns:" : aName))
				{
				    a.NodeValue = aValue;
				    // Changing the value of the default declaration also changes the element's own
				    // namespace URI.
				    if (a.Prefix == "xmlns" && ((a.fNodeName != null) ? a.fNodeName.Length : 0) == 0)
				        fNamespaceURI = aValue;
				    __self.UpdatePrefix(true);
					return ;
				}
			}
			
			a = new TElXMLDOMAttr(fOwnerDocument);
			a.fNamespaceURI = aNSURI;
			a.fPrefix = __Global.XMLGetPrefix(aName);
			a.fNodeName = __Global.XMLGetLocalName(aName);
			a.NodeValue = aValue;
			// An empty local name is accepted only for the default declaration.
			if (((a.fNodeName != null) ? a.fNodeName.Length : 0) == 0 && a.fPrefix != "xmlns")
				throw new EXMLDOMSyntax(725045, "SetAttributeNS w/ empty name");
			// A bare "xmlns" becomes prefix "xmlns" with an empty local name, e.g.
			// SetAttributeNS("", "xmlns", "u") stores that pair with value "u".
			if (((a.fPrefix != null) ? a.fPrefix.Length : 0) == 0 && a.fNodeName == "xmlns")
			{
				a.fPrefix = a.fNodeName;
				a.fNodeName = "";
			}
			
			// A new default declaration gives its value to an element that has no namespace URI
			// yet.
			if ((a.fPrefix == "xmlns") && (((a.fNodeName != null) ? a.fNodeName.Length : 0) == 0) && (((fNamespaceURI != null) ? fNamespaceURI.Length : 0) == 0))
				fNamespaceURI = a.NodeValue;
			
			a.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(a);
			
			__self.UpdatePrefix(true);
		}

		/// <summary>
		/// Removes and frees the first attribute with the given URI and local name, moving later
		/// indexes down by one.
		/// </summary>
		public void RemoveAttributeNS(string aNSURI, string aName)
		{
			for (int stop28 = fAttributes.Count - 1, i28 = 0; i28 <= stop28; i28 += 1)
			{
				TElXMLDOMNode a = fAttributes.get_ItemDefault(i28);
				if (a.NamespaceURI == aNSURI && a.LocalName == aName)
				{
					fAttributes.get_ItemDefault(i28).Free();
					fAttributes.RemoveAt(i28);
					for (int stop29 = fAttributes.Count - 1, i29 = i28; i29 <= stop29; i29 += 1)
						fAttributes.get_ItemDefault(i29).fRelativeIndex -= 1;
					break;
				}
			}
		}

		public TElXMLDOMAttr GetAttributeNodeNS(string aNSURI, string aName)
		{
			TElXMLDOMAttr Result = null;

			for (int stop30 = fAttributes.Count - 1, i30 = 0; i30 <= stop30; i30 += 1)
			{
				if (fAttributes.get_ItemDefault(i30).NamespaceURI == aNSURI && fAttributes.get_ItemDefault(i30).LocalName == aName)
				{
					Result = fAttributes.get_ItemDefault(i30) as TElXMLDOMAttr;
					break;
				}
			}

			return Result;
		}

		/// <summary>
		/// The namespace-aware counterpart of SetAttributeNode: a match is found by URI and local
		/// name, replaced in place and returned unfreed; otherwise the new attribute is appended
		/// and null returned.
		/// </summary>
		public TElXMLDOMAttr SetAttributeNodeNS(TElXMLDOMAttr aNewAttr)
		{
			TElXMLDOMAttr Result = default;
			for (int stop31 = fAttributes.Count - 1, i31 = 0; i31 <= stop31; i31 += 1)
			{
				if (fAttributes.get_ItemDefault(i31).NamespaceURI == aNewAttr.NamespaceURI && fAttributes.get_ItemDefault(i31).LocalName == aNewAttr.LocalName)
				{
					Result = fAttributes.get_ItemDefault(i31) as TElXMLDOMAttr;
					fAttributes.set_ItemDefault(i31, aNewAttr);
					aNewAttr.fRelativeIndex = i31;
					Result.fRelativeIndex = 0;
					return Result;
				}
			}

			aNewAttr.fRelativeIndex = fAttributes.Count;
			fAttributes.Add(aNewAttr);
			
			Result = null;

			return Result;
		}

		public TElXMLDOMNodeList GetElementsByTagNameNS(string aNSURI, string aName)
		{
			TElXMLDOMNodeList Result = new TElXMLDOMNodeList(this, aNSURI, aName, false, false, false);
			
			return Result;
		}

		public TElXMLDOMNodeList GetElementsByTagNameNS(string aNSURI, string aName, bool Deep)
		{
			TElXMLDOMNodeList Result = new TElXMLDOMNodeList(this, aNSURI, aName, false, Deep, false);
			
			return Result;
		}

		/// <summary>
		/// Looks up by qualified name, so "a:x" and "b:x" are different attributes even when both
		/// prefixes map to the same URI.
		/// </summary>
		public bool HasAttribute(string aName)
		{
			TElXMLDOMElement __self = this;

			bool Result = (__self.GetAttributeNode(aName) != null);
			
			return Result;
		}
		
		public bool HasAttributeNS(string aNSURI, string aName)
		{
			TElXMLDOMElement __self = this;

			bool Result = (__self.GetAttributeNodeNS(aNSURI, aName) != null);
			
			return Result;
		}

		/// <summary>
		/// Indexer named AttribStrings that reads and writes attributes by qualified name through
		/// GetAttribute and SetAttribute.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AttribStrings")]
		public string this[string Name]
		{
		    get
			{
				TElXMLDOMElement __self = this;
		        return __self.GetAttribute(Name);
			}
			set
			{
				TElXMLDOMElement __self = this;
				__self.SetAttribute(Name, value);
			}
		}

		/// <summary>
		/// Explicit accessor pair with the same behaviour as the indexer.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_AttribStringsDefault(string Name)
		{
			TElXMLDOMElement __self = this;
			return __self.GetAttribute(Name);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_AttribStringsDefault(string Name, string value)
		{
			TElXMLDOMElement __self = this;
			__self.SetAttribute(Name, value);
		}

		/// <summary>
		/// Finds the nearest declaration of prefix s on this element or an element ancestor; ""
		/// means none was found, and the empty prefix looks up the default declaration.
		/// </summary>
		public string GetCurrentNSURI(string s)
		{
			TElXMLDOMNode t;
			TElXMLDOMAttr a;

			string Result = "";
			
			// The "xmlns" prefix itself never maps to a namespace here.
			if (s == "xmlns")
				return Result;
			
			s = "xmlns:" + s;
			t = this;
			a = null;
			while ((t != null && t.NodeType == ntElement) && (a == null))
			{
				a = (t as TElXMLDOMElement).GetAttributeNode(s);

				t = t.ParentNode;
			}
			
			if (a != null)
			{
				Result = a.NodeValue;
			}
			
			// An undeclared "xml" prefix resolves to the fixed XML namespace URI.
			if (((Result != null) ? Result.Length : 0) == 0 && s == "xmlns:xml")
			{
				Result = "http://www.w3.org/XML/1998/namespace";
			}
			
			return Result;
		}

		/// <summary>
		/// A declaration is redundant when the nearest ancestor with the same attribute name has
		/// the same value; with no such ancestor, only an empty one outside exclusive mode counts
		/// as redundant.
		/// </summary>
		public bool IsNSDeclarationRedundant(string aName, string NSURI)
		{
			TElXMLDOMElement __self = this;

			bool rst;
			TElXMLDOMNode t;
			
			rst = ((((NSURI != null) ? NSURI.Length : 0) == 0) && !fExclCanon);
			t = __self.ParentNode;
			while ((t != null && t.NodeType == ntElement))
			{
				if ((t as TElXMLDOMElement).HasAttribute(aName))
				{
					// E.g. ancestor xmlns:a="u" and this xmlns:a="u" gives true, while "v" gives
					// false.
					rst = (t as TElXMLDOMElement).GetAttribute(aName) == NSURI;
					break;
				}
				t = t.ParentNode;
			}
			
			return rst;
		}

		/// <summary>
		/// Adds to e the declarations needed for its own prefix and each prefixed attribute whose
		/// URI is not in scope, recursing into child elements when w is set; parents run first, so
		/// children see their added declarations.
		/// </summary>
		private void __xdoc_resolveNS(TElXMLDOMElement e, bool w)
		{
			TElXMLDOMNode t;

			string s = null;
			if (e.GetCurrentNSURI(e.Prefix) != e.NamespaceURI)
				e.SetAttributeNS("", "xmlns:" + e.Prefix, e.NamespaceURI);
			
			try
			{
				for (int stop32 = e.fAttributes.Count - 1, i32 = 0; i32 <= stop32; i32 += 1)
				{
					s = e.Attributes.get_ItemDefault(i32).Prefix;
					if (((s != null) ? s.Length : 0) > 0 && s != "xmlns" && e.GetCurrentNSURI(s) != e.Attributes.get_ItemDefault(i32).NamespaceURI && !e.HasAttribute("xmlns:" + s))
						e.SetAttributeNS("", "xmlns:" + s, e.Attributes.get_ItemDefault(i32).NamespaceURI);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
			
			if (w)
			{
				t = e.FirstChild;
				while (t != null)
				{
					if (t.NodeType == ntElement)
						__xdoc_resolveNS((t as TElXMLDOMElement), w);
					
					t = t.NextSibling;
				}
			}
		}
		
		/// <summary>
		/// Sets FQName to Value on e unless it already exists, and on every descendant element as
		/// well when w is set.
		/// </summary>
		private void __xdoc_stdAtt(TElXMLDOMElement e, bool w, string FQName, string Value)
		{
			TElXMLDOMNode t;
			
			if (e.GetAttributeNode(FQName) == null)
				e.SetAttributeNS("", FQName, Value);
			
			if (w)
			{
				t = e.FirstChild;
				while (t != null)
				{
					if (t.NodeType == ntElement)
						__xdoc_stdAtt((t as TElXMLDOMElement), w, FQName, Value);
					t = t.NextSibling;
				}
			}
		}
		/// <summary>
		/// Carries the inclusive prefix array, passed by reference through the recursive filters.
		/// </summary>
		private struct TPrefixList
		{
			public string[] Prefixes;
		}
		
		private static void __xdoc_filterNS(ref TElXMLDOMElement.TPrefixList a, TElXMLDOMElement e)
		{
			TElXMLDOMNode t;

			string s = null;
			try
			{
				bool found;
				// Walks backwards, since RemoveAttribute shifts later entries down and a forward
				// walk would skip the entry after each removal.
				for (int i = e.Attributes.Count - 1; i >= 0; i--)
				{
					if (e.Attributes.get_ItemDefault(i).Prefix == "xmlns")
					{
						found = false;
						s = e.Attributes.get_ItemDefault(i).LocalName;
						for (int j = 0, stop33 = ((a.Prefixes != null) ? a.Prefixes.Length : 0) - 1; j <= stop33; j += 1)
							if (a.Prefixes[j] == s)
							{
								found = true;
								break;
							}
						
						// The default declaration has an empty local name, so it is kept only if
						// the list holds "" from "#default".
						if (!found)
							e.RemoveAttribute(e.Attributes.get_ItemDefault(i).GetNodeName());
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
			
			for (t = e.FirstChild; t != null; t = t.NextSibling)
			{
				if (t.NodeType == ntElement)
					__xdoc_filterNS(ref a, (t as TElXMLDOMElement));
			}
		}
		
		/// <summary>
		/// Marks e exclusive and declares any prefix used by e or its attributes that is not in
		/// scope and not listed, with prefix updates off; it then recurses, parents first, so
		/// children see the new declarations.
		/// </summary>
		private static void __exc_filterNS(ref TElXMLDOMElement.TPrefixList a, TElXMLDOMElement e)
		{
			TElXMLDOMNode t;

			string s = null;
			
			e.fExclCanon = true;
			e.fDisablePrefixUpdate = true;
			try
			{
				bool found;
				if (e.GetCurrentNSURI(e.Prefix) != e.NamespaceURI)
				{
					found = false;
					s = e.Prefix;
					for (int i = 0, stop34 = ((a.Prefixes != null) ? a.Prefixes.Length : 0) - 1; i <= stop34; i += 1)
						if (a.Prefixes[i] == s)
						{
							found = true;
							break;
						}
					
					if (!found)
						e.SetAttributeNS("", "xmlns:" + s, e.NamespaceURI);
				}
				
				for (int i = 0, stop35 = e.Attributes.Count - 1; i <= stop35; i += 1)
				{
					s = e.Attributes.get_ItemDefault(i).Prefix;
					if (((s != null) ? s.Length : 0) > 0 && s != "xmlns" && e.GetCurrentNSURI(s) != e.Attributes.get_ItemDefault(i).NamespaceURI)
					{
						found = false;
						for (int j = 0, stop36 = ((a.Prefixes != null) ? a.Prefixes.Length : 0) - 1; j <= stop36; j += 1)
							if (a.Prefixes[j] == s)
							{
								found = true;
								break;
							}
					
						if (!found)
							e.SetAttributeNS("", "xmlns:" + s, e.Attributes.get_ItemDefault(i).NamespaceURI);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
			
			// Prefix updates are switched back on before the children run, which disable them for
			// themselves.
			e.fDisablePrefixUpdate = false;
				
			for (t = e.FirstChild; t != null; t = t.NextSibling)
			{
				if (t.NodeType == ntElement)
					__exc_filterNS(ref a, (t as TElXMLDOMElement));
			}
		}
	}
}
