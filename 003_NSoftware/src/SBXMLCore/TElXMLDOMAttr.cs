/*
 * Represents an XML attribute node whose value is held as a chain of child text and
 * entity-reference nodes rather than as one string. ParseFromStream uses the owner document's
 * parser to read the name, the '=' and a quoted value, and splits the value into those children.
 * InternalSaveToStream writes the name and the children back out. GetNodeValue flattens the
 * children into one string, expanding predefined and numeric entity references. SetNodeValue
 * collapses the children into a single text node and sets fSpecified, which changes how canonical
 * saving treats the children. fAttrOwner links to the named node map whose owner node supplies
 * OwnerElement.
 */
using System;


namespace SBXMLCore
{
    /// <summary>
    /// Implementation of XML DOM Attribute class
    /// </summary>
    public class TElXMLDOMAttr : TElXMLDOMNode
    {
        protected internal string fNamespaceURI;
        /// <summary>
        /// Local part of the name; empty for a bare "xmlns" attribute, whose fPrefix then holds
        /// "xmlns".
        /// </summary>
        protected internal string fNodeName;
        protected internal string fPrefix;
        protected internal TElXMLDOMNode fFirstChild;
        protected internal TElXMLDOMNode fLastChild;
        protected internal TElXMLDOMNodeList fChildNodes;
        /// <summary>
        /// Back link to the containing map; Destroy only clears it and never frees it.
        /// </summary>
        protected internal TElXMLDOMNamedNodeMap fAttrOwner;
        /// <summary>
        /// Quote character found when parsing; reading the value stops at the next occurrence of
        /// this same character.
        /// </summary>
        protected internal char fQuote;
        /// <summary>
        /// Set by SetNodeValue; during canonical or C14N saving, a set flag makes the children save
        /// in general mode.
        /// </summary>
        protected internal bool fSpecified;

        #region Utility

        protected internal override int GetNodeType()
        {
            int result = (int)SBXMLDefs.TXMLNodeType.xeAttribute;
            return result;
        }

        protected internal override string GetLocalName()
        {
            string result = fNodeName;
            return result;
        }

        protected internal override string GetNodeName()
        {
            string result;
            // Example: prefix "ns" and local name "id" give "ns:id"; an empty prefix gives just
            // the local name.
            if (SBStrUtils.__Global.StringIsEmpty(fPrefix))
                result = fNodeName;
            else
                result = fPrefix + ":" + fNodeName;
            return result;
        }

        protected internal override string GetPrefix()
        {
            string result = fPrefix;
            return result;
        }

        protected internal override string GetNamespaceURI()
        {
            string result = fNamespaceURI;
            return result;
        }

        protected internal override TElXMLDOMNode GetFirstChild()
        {
            TElXMLDOMNode result = fFirstChild;
            return result;
        }

        protected internal override TElXMLDOMNode GetLastChild()
        {
            TElXMLDOMNode result = fLastChild;
            return result;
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
            // The base class clears first, then the cached first and last links are dropped so
            // they do not keep pointing at removed nodes.
            base.ClearChilds();

            fFirstChild = null;
            fLastChild = null;
        }

        protected internal override TElXMLDOMNodeList GetChildNodes()
        {
            // The list is built on first request, cached, and freed only in Destroy.
            if (fChildNodes == null)
                fChildNodes = new TElXMLDOMNodeList(this, "*", false);

            TElXMLDOMNodeList result = fChildNodes;
            return result;
        }
        
        #endregion

        #region Constructors and destructors

        protected internal TElXMLDOMAttr(TElXMLDOMDocument aOwner)
            : base(aOwner)
        {
            fNodeName = SBXMLDefs.__Global.EmptyXMLString;
            fPrefix = SBXMLDefs.__Global.EmptyXMLString;
            fNamespaceURI = SBXMLDefs.__Global.EmptyXMLString;
            fQuote = '\"';
            fSpecified = false;
            fFirstChild = null;
            fLastChild = null;
            fChildNodes = null;
        }

        #endregion

        #region Saving & Loading

        protected internal override bool ParseFromStream(short Mode, bool aReload)
        {
			TElXMLDOMAttr oThis = this;
			string s = null;
			TElXMLDOMNode n;
            bool result = false;
            // On reload the parser is rewound to the position saved on the first parse and its
            // current character is reloaded; a first parse saves that position instead.
            if (aReload)
            {
                oThis.Parser().sPos = (int)(fPosInStream);
                oThis.Parser().NextChar();
            }
            else
                fPosInStream = (int)(oThis.Parser().LastPos); // Marking the position...
		
            try
            {
                // A missing name token returns false without raising.
                if (!oThis.Parser().GetNMtok(ref s))
                    return result;

                // A bare "xmlns" is kept whole in the prefix with an empty local name, so saving
                // writes it back as "xmlns".
                if (s == "xmlns")
                {
                    fPrefix = s;
                    fNodeName = "";
                }
                else
                {
                    fPrefix = __Global.XMLGetPrefix(s);
                    fNodeName = __Global.XMLGetLocalName(s);
                }

                oThis.Parser().SkipBlank();
                if (!oThis.Parser().CheckFor("=", false))
                    oThis.Parser().RaiseExc("TElXMLDOMAttr: missing \'=\'");
                oThis.Parser().SkipBlank();
                // Either quote kind is accepted, and the one found becomes fQuote, so the value
                // may contain the other kind.
                if ((oThis.Parser().Last != '\'') && (oThis.Parser().Last != '\"'))
                    oThis.Parser().RaiseExc("TElXMLDOMAttr: quotes expected");
                fQuote = oThis.Parser().Last;
                oThis.Parser().NextChar();

                // On reload the existing children are re-parsed in place instead of new ones being
                // created.
                if (aReload)
                    ReloadChildrenFromStream(Mode);
                else
                    while (true)
                    {
                        if (oThis.Parser().sEOF())
                            oThis.Parser().RaiseExc("TElXMLDOMAttr: premature end of stream");
                        // The loop ends at the matching quote; reaching the end of the stream
                        // first raises.
                        if (oThis.Parser().CheckFor(fQuote.ToString(), false))
                            break;
                        // '&' starts an entity-reference child, and other text is parsed in
                        // attribute-value mode. A child whose parse returns false ends the loop
                        // early, and the method still goes on to return true.
                        if (oThis.Parser().CheckFor("&", true))
                        {
                            n = fOwnerDocument.CreateEntityReference(" ");
                            AppendChild(n);
                            if (!n.SafeParseFromStream(Mode, false))
                                break;
                        }
                        else
                        {
                            n = fOwnerDocument.CreateTextNode("");
                            AppendChild(n);
                            if (!n.SafeParseFromStream((short)TXMLParsingMode.xpAttrValue, false))
                                break;
                        }
                    }

                oThis.Parser().SkipBlank();
                // The recorded length runs from the name through any blanks after the closing
                // quote.
                fLenInStream = (int)(oThis.Parser().LastPos - fPosInStream);
                result = true;
            }
            finally
            {
                // The name token is released even when the parser raises.
                SBUtils.__Global.ReleaseString(ref s);
            }
            return result;
        }

        /// <summary>
        /// Every mode, including canonical and C14N output, writes double quotes on both sides.
        /// </summary>
        protected internal override void InternalSaveToStream(short aMethod)
        {
            TElXMLDOMAttr oThis = this;
            // Both parts present give prefix:name; otherwise whichever part is non-empty is
            // written alone.
            if (((fNodeName == null ? 0 : fNodeName.Length) > 0) && ((fPrefix == null ? 0 : (fPrefix).Length) > 0))
            {
                oThis.Parser().Write(fPrefix);
                oThis.Parser().Write(':');
                oThis.Parser().Write(fNodeName);
            }
            else
            {
                if ((fPrefix == null ? 0 : (fPrefix).Length) > 0)
                    oThis.Parser().Write(fPrefix);
                if ((fNodeName == null ? 0 : fNodeName.Length) > 0)
                    oThis.Parser().Write(fNodeName);
            }

            oThis.Parser().Write("=\"");

            for (TElXMLDOMNode dConvertedExpr4 = fFirstChild; dConvertedExpr4 != null; dConvertedExpr4 = dConvertedExpr4.NextSibling)
            {
                // Only a specified attribute in canonical or C14N mode switches its children to
                // general mode; every other case passes the caller's mode through.
                if (fSpecified && ((aMethod == (short)TXMLSavingMode.smCanonical) || (aMethod == (short)TXMLSavingMode.smC14N)))
                    dConvertedExpr4.SafeSaveToStream((short)TXMLSavingMode.smGeneral);
                else
                    dConvertedExpr4.SafeSaveToStream(aMethod);
            }

            oThis.Parser().Write('\"');
        }
        #endregion

        protected internal override string GetNodeValue()
        {
			TElXMLDOMNode child;
			string s = null;
			string tmp = null;
            string result = "";
            // An attribute with no children has the empty string as its value.
            if (fFirstChild == null)
                return result;
		
            try
            {
                for (child = fFirstChild; child != null; child = child.NextSibling)
                {
                    // The five predefined names map to their characters, and a non-negative
                    // numeric name becomes that character code, e.g. "65" gives "A". Any other
                    // name, including a negative number, is re-emitted as "&name;".
                    if (child.NodeType == (int)SBXMLDefs.TXMLNodeType.xeEntityReference)
                    {
                        s = child.NodeValue;
                        if (s == "apos")
                            tmp = "\'";
                        else if (s == "amp")
                            tmp = "&";
                        else if (s == "lt")
                            tmp = "<";
                        else if (s == "gt")
                            tmp = ">";
                        else if (s == "quot")
                            tmp = "\"";
                        else if (SBStrUtils.__Global.StrToIntDef(s, -1) >= 0)
                            tmp = ((char)SBStrUtils.__Global.StrToInt(s)).ToString();
                        else
                            tmp = "&" + s + ";";
                        result += tmp;
                    }
                    else
                        result += child.NodeValue;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref s);
                SBUtils.__Global.ReleaseString(ref tmp);
            }
            return result;
        }

        /// <summary>
        /// Marks the attribute as specified and puts the new text in place of all existing
        /// children.
        /// </summary>
        protected internal override void SetNodeValue(string aValue)
        {
            TElXMLDOMText textNode;
            fSpecified = true;
            // The text node is built directly with the raw value, so no entity parsing is applied
            // to aValue.
            textNode = new TElXMLDOMText(fOwnerDocument);
            textNode.fNodeValue = aValue;
            if (fFirstChild != null)
            {
                // Replacing the first child and then removing every following sibling leaves one
                // child. For example, text, entity reference, text becomes a single text node.
                ReplaceChild(textNode, fFirstChild);
                while (textNode.NextSibling != null)
                    RemoveChild(textNode.NextSibling);
            }
            else
                AppendChild(textNode);
        }

        protected internal TElXMLDOMElement GetOwnerElement()
        {
			TElXMLDOMNode tmp;
            TElXMLDOMElement result = null;
            // Returns null when the attribute is not in any map.
            if (fAttrOwner == null)
                return result;
            tmp = fAttrOwner.fOwnerNode;

            // Returns null when the map's owner node is not an element.
            if (tmp.NodeType != (int)SBXMLDefs.TXMLNodeType.xeElement)
                return result;
            result = tmp as TElXMLDOMElement;

            return result;
        }

        #region Public

        public override void Destroy()
        {
            // Frees only the cached child list; the strings are released and the base class is
            // destroyed last.
            if (fChildNodes != null)
            {
                object tmpObj = fChildNodes;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                fChildNodes = (TElXMLDOMNodeList) tmpObj;
            }
            fAttrOwner = null; // A read-only pointer
            SBUtils.__Global.ReleaseString(ref fNamespaceURI);
            SBUtils.__Global.ReleaseString(ref fPrefix);
            SBUtils.__Global.ReleaseString(ref fNodeName);

            base.Destroy();
        }

        public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
        {
            TElXMLDOMAttr oThis = this;
            TElXMLDOMNode result;
			// The clone belongs to aCloneOwner and copies the name parts, quote and specified
			// flag. It does not copy fAttrOwner, so it has no OwnerElement until placed in a map.
			// Children are copied only when Deep is true.
			result = new TElXMLDOMAttr(aCloneOwner);
            ((TElXMLDOMAttr) result).fPrefix = fPrefix;
            ((TElXMLDOMAttr) result).fNodeName = fNodeName;
            ((TElXMLDOMAttr) result).fNamespaceURI = fNamespaceURI;
            ((TElXMLDOMAttr) result).fQuote = fQuote;
            ((TElXMLDOMAttr) result).fSpecified = fSpecified;
            if (Deep)
				oThis.CloneChildren(result, aCloneOwner);
            return result;
        }
        #endregion

        #region Public Properties

        public char Quote
        {
            get
            {
                return fQuote;
            }
            set
            {
                fQuote = value;
            }
        }


        /// <summary>
        /// Reading flattens the children through GetNodeValue; writing goes through SetNodeValue
        /// and so marks the attribute as specified.
        /// </summary>
        public string Value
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


        public TElXMLDOMElement OwnerElement
        {
            get
            {
				TElXMLDOMAttr oThis = this;
				TElXMLDOMElement result = oThis.GetOwnerElement();
                return result;
            }
        }
        #endregion
	}
}
