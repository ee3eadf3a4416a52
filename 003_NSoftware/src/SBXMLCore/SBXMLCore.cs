/*
 * Implements part of an XML DOM. It holds a formatter hook through which DOM-building code appends
 * or inserts elements and text, the character-data and text nodes, a named node map, and
 * entity-reference nodes. Callers use the static formatter methods, which run the plain DOM step
 * when no formatter is given and otherwise route through virtual methods a subclass can override.
 * Character data and entity references read themselves through Parser() and store their position
 * and length in the stream, so a text value can be skipped on load and reread on demand. The node
 * map frees its nodes on Clear and keeps each node's fRelativeIndex equal to its position.
 */
using System;


namespace SBXMLCore {


/// <summary>
/// Base formatter whose virtual Internal* methods perform plain DOM appends and inserts and whose
/// Clear, Push and Pop do nothing. Subclasses override them, and the static methods below choose
/// between the formatter and the plain operation.
/// </summary>
public class TElXMLCustomFormatter : SBBaseClasses.TSBDisposableBase
{
    /// <summary>
    /// Plain append; an override can change where or how Child is placed.
    /// </summary>
    protected virtual void InternalAppendElement(TElXMLDOMElement Parent, TElXMLDOMElement Child)
    {
        {
            Parent.AppendChild((TElXMLDOMNode)(Child));
        }
    }

    /// <summary>
    /// Serializes the custom element with this formatter passed along, then attaches the result
    /// only when both Parent and the result exist. A null Parent therefore yields a detached
    /// element the caller can place itself.
    /// </summary>
    protected virtual TElXMLDOMElement InternalAppendElement(TElXMLDOMElement Parent, TElXMLCustomElement Child, TElXMLDOMDocument Document)
    {
        TElXMLDOMElement Result;
        Result = Child.SaveToXML(Document, this);
        if (((Parent) != null) && ((Result) != null))
            Parent.AppendChild((TElXMLDOMNode)(Result));
        return Result;
    }

    /// <summary>
    /// ChildTextType is not used here; the text is added to Child before Child is appended to
    /// Parent.
    /// </summary>
    protected virtual void InternalAppendElementWithText(TElXMLDOMElement Parent, TElXMLDOMElement Child, string ChildText, short ChildTextType)
    {
        SBXMLUtils.__Global.AddTextToXMLElement(ChildText, Child);
        Parent.AppendChild((TElXMLDOMNode)(Child));
    }

    /// <summary>
    /// TextType is not used in the base implementation.
    /// </summary>
    protected virtual void InternalAppendText(TElXMLDOMElement Parent, string Text, short TextType)
    {
        SBXMLUtils.__Global.AddTextToXMLElement(Text, Parent);
    }

    protected virtual void InternalInsertBefore(TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLDOMElement Child)
    {
        {
            Parent.InsertBefore((TElXMLDOMNode)(Child), ChildRef);
        }
    }

    /// <summary>
    /// Same null rules as the custom-element append, with the result placed before ChildRef instead
    /// of at the end.
    /// </summary>
    protected virtual TElXMLDOMElement InternalInsertBefore(TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLCustomElement Child, TElXMLDOMDocument Document)
    {
        TElXMLDOMElement Result;
        Result = Child.SaveToXML(Document, this);
        if (((Parent) != null) && ((Result) != null))
            Parent.InsertBefore((TElXMLDOMNode)(Result), ChildRef);
        return Result;
    }

    /// <summary>
    /// Clear, Push and Pop are empty hooks in the base class, so calling them on a plain formatter
    /// has no effect.
    /// </summary>
    protected virtual void InternalClear()
    {
        {
        }
    }

    protected virtual void InternalPush(TElXMLDOMElement Element)
    {
        {
        }
    }

    protected virtual void InternalPop()
    {
        {
        }
    }

    public static void AppendElement(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMElement Child)
    {
        {
            if (Formatter != null)
                Formatter.InternalAppendElement(Parent, Child);
            else Parent.AppendChild((TElXMLDOMNode)(Child));
        }
    }

    public static TElXMLDOMElement AppendElement(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLCustomElement Child, TElXMLDOMDocument Document)
    {
        TElXMLDOMElement Result;
        if (Formatter != null)
            Result = Formatter.InternalAppendElement(Parent, Child, Document);
        else
        {
            // With no formatter, SaveToXML receives null as its formatter argument.
            Result = Child.SaveToXML(Document, Formatter);
            if (((Parent) != null) && ((Result) != null))
                Parent.AppendChild((TElXMLDOMNode)(Result));
        }
        return Result;
    }

    public static void AppendElementWithText(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMElement Child, string ChildText, short ChildTextType = 0)
    {
        if (Formatter != null)
            Formatter.InternalAppendElementWithText(Parent, Child, ChildText, ChildTextType);
        else
        {
            SBXMLUtils.__Global.AddTextToXMLElement(ChildText, Child);
            Parent.AppendChild((TElXMLDOMNode)(Child));
        }
    }

    public static void AppendText(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, string Text, short TextType = 0)
    {
        if (Formatter != null)
            Formatter.InternalAppendText(Parent, Text, TextType);
        else
        {
            SBXMLUtils.__Global.AddTextToXMLElement(Text, Parent);
        }
    }

    public static void InsertBefore(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLDOMElement Child)
    {
        if (Formatter != null)
            Formatter.InternalInsertBefore(Parent, ChildRef, Child);
        else
        {
            Parent.InsertBefore((TElXMLDOMNode)(Child), ChildRef);
        }
    }

    public static TElXMLDOMElement InsertBefore(TElXMLCustomFormatter Formatter, TElXMLDOMElement Parent, TElXMLDOMNode ChildRef, TElXMLCustomElement Child, TElXMLDOMDocument Document)
    {
        TElXMLDOMElement Result;
        if (Formatter != null)
            Result = Formatter.InternalInsertBefore(Parent, ChildRef, Child, Document);
        else
        {
            Result = Child.SaveToXML(Document, Formatter);
            if (((Parent) != null) && ((Result) != null))
                Parent.InsertBefore((TElXMLDOMNode)(Result), ChildRef);
        }
        return Result;
    }

    /// <summary>
    /// Clear, Push and Pop do nothing for a null formatter, so callers can make these calls
    /// unconditionally.
    /// </summary>
    public static void Clear(TElXMLCustomFormatter Formatter)
    {
        if (Formatter != null)
            Formatter.InternalClear();
    }

    public static void Push(TElXMLCustomFormatter Formatter, TElXMLDOMElement Element)
    {
        if (Formatter != null)
            Formatter.InternalPush(Element);
    }

    public static void Pop(TElXMLCustomFormatter Formatter)
    {
        if (Formatter != null)
            Formatter.InternalPop();
    }
}

/// <summary>
/// Text node: reports DOM node type 3 and the name "#text". It uses 4 as its delay-load bit, which
/// UnloadData in TElXMLDOMCharacterData tests against.
/// </summary>
public class TElXMLDOMText : TElXMLDOMCharacterData
{
    protected internal override int GetNodeType()
    {
        int Result;
        Result = 3;
        return Result;
    }

    protected internal override string GetLocalName()
    {
        string Result;
        Result = "#text";
        return Result;
    }

    protected internal override short GetDelayLoadModeType()
    {
        short Result;
        Result = 4;
        return Result;
    }

    protected internal TElXMLDOMText(TElXMLDOMDocument aOwner) : base(aOwner)
    {
    }

    /// <summary>
    /// Deep is ignored, since a text node has no children. If the value was skipped on load, it is
    /// reread with ReloadData(7), copied, and then dropped again, so this node is left in the same
    /// unloaded state it had.
    /// </summary>
    public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
    {
        TElXMLDOMNode Clone;
        bool Restore;
        Restore = false;
        if (fLoaded == false)
        {
            ReloadData(7);
            Restore = true;
        }
        Clone = new TElXMLDOMText(aCloneOwner);
        ((Clone) as TElXMLDOMText).fNodeValue = fNodeValue;
        if (Restore)
        {
            fNodeValue = "";
            fLoaded = false;
        }
        return Clone;
    }

    /// <summary>
    /// Splits at ofs: this node keeps the first ofs characters and the new node gets the rest,
    /// inserted right after this one when there is a parent. Example: "abcdef" split at 2 leaves
    /// "ab" here and returns "cdef". An ofs equal to Length gives an empty new node; a larger one
    /// throws.
    /// </summary>
    public TElXMLDOMText SplitText(int ofs)
    {
        TElXMLDOMText Result;
        if (ofs > Length)
            throw new EXMLDOMIndexSize(725054, "Text.SplitText");
        Result = new TElXMLDOMText(fOwnerDocument);
        Result.fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, ofs, Length);
        fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs);
        if (fParentNode != null)
            fParentNode.InsertBefore((TElXMLDOMNode)(Result), fNextSibling);
        return Result;
    }
}

/// <summary>
/// Shared base for text-like nodes, holding the value and whether it is in memory. When fLoaded is
/// false, fNodeValue is empty and the text is found again in the stream from fPosInStream and
/// fLenInStream.
/// </summary>
public abstract class TElXMLDOMCharacterData : TElXMLDOMNode
{
    protected internal string fNodeValue;
    protected internal bool fLoaded;
    /// <summary>
    /// Bit mask that UnloadData must find fully set in its argument before this node drops its
    /// value.
    /// </summary>
    protected internal abstract short GetDelayLoadModeType();

    protected internal override bool GetLoaded()
    {
        bool Result;
        Result = fLoaded;
        return Result;
    }

    protected internal override string GetNodeValue()
    {
        string Result;
        Result = fNodeValue;
        return Result;
    }

    protected internal override void SetNodeValue(string aValue)
    {
        fNodeValue = aValue;
    }

    /// <summary>
    /// A new node starts loaded, with an empty value.
    /// </summary>
    protected internal TElXMLDOMCharacterData(TElXMLDOMDocument aOwner) : base(aOwner)
    {
        fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
        fLoaded = true;
    }

    /// <summary>
    /// Reads or skips this node's text. On a first parse, the start is taken from the parser's
    /// LastPos; on a reload, the parser is moved back to the saved fPosInStream. With bit 4 set in
    /// Mode, the text is read into fNodeValue; without it, the text is only skipped and the node
    /// stays unloaded.
    /// </summary>
    protected internal override bool ParseFromStream(short Mode, bool aReload)
    {
        bool Result;
        string Value = null;
        Result = false;
        if (aReload)
        {
            // A reload that does not ask for the value leaves the node untouched and reports
            // success.
            if ((Mode & 4) != 4)
                return true;
            Parser().sPos = fPosInStream;
            Parser().NextChar();
        }
        else fPosInStream = (int)(Parser().LastPos);
        try
        {
            if ((Mode & 4) == 4)
            {
                // Inside an attribute, the text ends at that attribute's own quote, so the
                // terminator is chosen from Quote; any other quote character is a syntax error.
                if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                {
                    if (((TElXMLDOMAttr)(fParentNode)).Quote == '"')
                        Value = Parser().GetUntil(262144);
                    else
                    if (((TElXMLDOMAttr)(fParentNode)).Quote == '\'')
                        Value = Parser().GetUntil(524288);
                    else
                        throw new EXMLDOMSyntax(725053, "TElXMLDOMCharacterData: invalid attribute quote");
                }
                else Value = Parser().GetUntil(131072);
                // An empty read leaves fNodeValue, fLenInStream and fLoaded unchanged and returns
                // false.
                if (Value != "")
                {
                    fNodeValue = Value;
                    fLenInStream = (int)(Parser().LastPos - fPosInStream);
                    fLoaded = true;
                    Result = true;
                }
            }
            else
            {
                if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                {
                    if (((TElXMLDOMAttr)(fParentNode)).Quote == '"')
                        Parser().GetUntilSkip(262144);
                    else
                    if (((TElXMLDOMAttr)(fParentNode)).Quote == '\'')
                        Parser().GetUntilSkip(524288);
                    else
                        throw new EXMLDOMSyntax(725053, "TElXMLDOMCharacterData: invalid attribute quote");
                }
                else Parser().GetUntilSkip(131072);
                // The length is still recorded so a later reload can find and reread the skipped
                // text. Success means at least one character was passed over.
                fLenInStream = (int)(Parser().LastPos - fPosInStream);
                fLoaded = false;
                Result = fLenInStream > 0;
            }
        }
        finally
        {
            // Value is released on every exit path, including when a syntax exception leaves the
            // try block.
            SBUtils.__Global.ReleaseString(ref Value);
        }
        return Result;
    }

    /// <summary>
    /// Writes the value through NormalizeAndSaveTextToStream. Any aMethod other than 0 writes
    /// nothing for text placed directly under the document node.
    /// </summary>
    protected internal override void InternalSaveToStream(short aMethod)
    {
        if ((aMethod != 0) && (fParentNode is TElXMLDOMDocument))
            return;
        bool Restore;
        Restore = false;
        // An unloaded value is reread first and cleared again afterwards, as in CloneNode, so
        // saving leaves the node as unloaded as it found it.
        if (fLoaded == false)
        {
            ReloadData(7);
            Restore = true;
        }
        NormalizeAndSaveTextToStream(fNodeValue, aMethod);
        if (Restore)
        {
            fNodeValue = "";
            fLoaded = false;
        }
    }

    /// <summary>
    /// A null value counts as length 0.
    /// </summary>
    protected internal int GetLength()
    {
        int Result;
        Result = (fNodeValue != null) ? fNodeValue.Length : 0;
        return Result;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref fNodeValue);

        base.Destroy();
    }

    /// <summary>
    /// The value is dropped only when every bit of this node's delay-load type is present in
    /// DataToUnload. For a text node with type 4, DataToUnload 7 gives 7 &amp; 4 = 4 and unloads,
    /// while 3 gives 0 and keeps the value.
    /// </summary>
    public override void UnloadData(short DataToUnload)
    {
        base.UnloadData(DataToUnload);
        if ((DataToUnload & GetDelayLoadModeType()) == GetDelayLoadModeType())
        {
            fNodeValue = "";
            fLoaded = false;
        }
    }

    public string Data 
    {
        get { return GetNodeValue(); }
    }
    
    public int Length 
    {
        get { return GetLength(); }
    }
    
    /// <summary>
    /// Offsets start at 0. Only ofs is checked against Length; len is passed straight to
    /// StringSubstring.
    /// </summary>
    public string SubstringData(int ofs, int len)
    {
        string Result;
        if (ofs > Length)
            throw new EXMLDOMIndexSize(725054, "CharacterData.SubstringData");
        Result = SBStrUtils.__Global.StringSubstring(fNodeValue, ofs + 0, len);
        return Result;
    }

    public void AppendData(string arg)
    {
        fNodeValue += arg;
    }

    /// <summary>
    /// Rebuilds the value as the part before ofs, then arg, then the rest. Example: "abef" with ofs
    /// 2 and arg "cd" gives "ab" + "cd" + "ef" = "abcdef".
    /// </summary>
    public void InsertData(int ofs, string arg)
    {
        if (((ofs > Length)) || ((Length < 0)))
            throw new EXMLDOMIndexSize(725054, "CharacterData.InsertData");
        fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs) +
          arg + SBStrUtils.__Global.StringSubstring(fNodeValue, ofs);
    }

    /// <summary>
    /// Keeps the characters before ofs and those from ofs + len onward. Example: "abcdef" with ofs
    /// 1 and len 2 gives "a" + "def" = "adef".
    /// </summary>
    public void DeleteData(int ofs, int len)
    {
        if (ofs > Length)
            throw new EXMLDOMIndexSize(725054, "CharacterData.DeleteData");
        fNodeValue = SBStrUtils.__Global.StringSubstring(fNodeValue, 0, ofs) +
          SBStrUtils.__Global.StringSubstring(fNodeValue, ofs + len, Length);
    }

    /// <summary>
    /// Works as a delete followed by an insert at the same offset, so both offset checks apply.
    /// Example: "abcdef", ofs 1, len 2, arg "XY" gives "adef" and then "aXYdef".
    /// </summary>
    public void ReplaceData(int ofs, int len, string arg)
    {
        DeleteData(ofs, len);
        InsertData(ofs, arg);
    }
}

/// <summary>
/// Ordered list of nodes looked up by name, or by namespace and local name. Clear frees every node
/// it holds, and each node's fRelativeIndex is kept equal to its position in the list.
/// </summary>
public class TElXMLDOMNamedNodeMap : SBLists.ArrayList, IDisposable, SBBaseClasses.IElDisposalTarget
{
	/// <summary>
	/// Dispose is routed through this shared disposal helper.
	/// </summary>
	private SBBaseClasses.TElDisposalHelper FDisposalHelper = new SBBaseClasses.TElDisposalHelper();

    /// <summary>
    /// SetNamedItem and SetNamedItemNS reject any node whose owner document differs from this one.
    /// </summary>
    protected internal TElXMLDOMDocument fOwnerDocument;
    protected internal TElXMLDOMNode fOwnerNode;

    protected internal TElXMLDOMNamedNodeMap(TElXMLDOMDocument aOwnerDoc, TElXMLDOMNode aOwner) : base()
    {
        fOwnerDocument = aOwnerDoc;
        fOwnerNode = aOwner;
    }

    protected internal int GetLength() 
    { 
        int Result;
        Result = Count;
        return Result; 
    }

    /// <summary>
    /// The as cast yields null, instead of throwing, for an entry that is not a TElXMLDOMNode.
    /// </summary>
    protected internal TElXMLDOMNode GetItem(int index) 
    { 
        TElXMLDOMNode Result;
        Result = base[index] as TElXMLDOMNode;
        return Result; 
    }

    protected internal void SetItem(int index, TElXMLDOMNode aItem)
    { 
        base[index] = aItem; 
    }

    /// <summary>
    /// Frees all held nodes through Clear, then drops the owner references.
    /// </summary>
    public virtual void Destroy()
    {
        Clear();
        fOwnerDocument = null;
        fOwnerNode = null;
    }

    public void Dispose()
    {
        FDisposalHelper.DisposeOfMe(this, true);
    }

    /// <summary>
    /// Frees every node before emptying the list. Nodes taken out earlier with RemoveNamedItem are
    /// not freed here, because they are no longer in the list. On an empty map, the guard skips the
    /// loop.
    /// </summary>
    public override void Clear()
    {
        {
            int I;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        this[Index].Free();
                        this[Index] = null;
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        base.Clear();
    }

    /// <summary>
    /// Returns the first node whose NodeName equals Name, or null. The guard before the do-while
    /// makes an empty map return null without looping.
    /// </summary>
    public TElXMLDOMNode GetNamedItem(string Name)
    {
        TElXMLDOMNode Result;
        {
            int I;
            Result = null;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        if ((this[Index].NodeName == Name))
                        {
                            Result = this[Index];
                            break;
                        }
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        return Result;
    }

    /// <summary>
    /// Adds arg, or replaces the entry with the same NodeName, and returns the replaced node or
    /// null. A node from another document is rejected. An attribute (node type 2) that is already
    /// owned by a map is refused before this map claims it.
    /// </summary>
    public TElXMLDOMNode SetNamedItem(TElXMLDOMNode arg)
    {
        TElXMLDOMNode Result;
        if (arg.fOwnerDocument != fOwnerDocument)
            throw new EXMLDOMWrongDocument(725049, "NamedNodeMap.SetNamedItem");
        if (arg.NodeType == 2)
        {
            if (((TElXMLDOMAttr)(arg)).fAttrOwner != null)
                throw new EXMLDOMInUseAttribute(725051, "NamedNodeMap.SetNamedItem");
            ((TElXMLDOMAttr)(arg)).fAttrOwner = this;
        }
        {
            int I;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        // On a match, arg takes over the old slot and its index, and the replaced
                        // node's fRelativeIndex is reset to 0.
                        if (this[Index].NodeName == arg.NodeName)
                        {
                            Result = this[Index];
                            this[Index] = arg;
                            arg.fRelativeIndex = Index;
                            Result.fRelativeIndex = 0;
                            return Result;
                        }
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        // A new node goes at the end, so its index is the count before Add; with 3 entries it gets
        // 3.
        arg.fRelativeIndex = Count;
        Add(arg);
        Result = null;
        return Result;
    }

    /// <summary>
    /// Removes the first node with that NodeName and returns it without freeing it. A missing name
    /// throws rather than returning null.
    /// </summary>
    public TElXMLDOMNode RemoveNamedItem(string Name)
    {
        TElXMLDOMNode Result;
        {
            int I;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        if (this[Index].NodeName == Name)
                        {
                            Result = this[Index];
                            Result.fParentNode = null;
                            RemoveAt(Index);
                            // Later nodes move down one slot, so each fRelativeIndex is reduced to
                            // match. Example: removing index 1 of 3 moves the old index 2 to 1.
                            for (int J = Index; J < Count; J++)
                                this[J].fRelativeIndex -= 1;
                            return Result;
                        }
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        throw new EXMLDOMNotFound(725011, "NamedNodeMap.RemoveNamedItem");
    }

    /// <summary>
    /// Typed indexer over the base list; get_ItemDefault and set_ItemDefault perform the same
    /// operations as methods.
    /// </summary>
    public TElXMLDOMNode this[int index]
	{
		get { return this.GetItem(index); }
		set { this.SetItem(index, value); }
	}
	public TElXMLDOMNode get_ItemDefault(int index) { return this.GetItem(index); }
	public void set_ItemDefault(int index, TElXMLDOMNode value) { this.SetItem(index, value); }

    public int Length 
    {
        get { return GetLength(); }
    }
    
    /// <summary>
    /// Matches NamespaceURI and LocalName with string equality, so a null namespace and an empty
    /// one do not match each other.
    /// </summary>
    public TElXMLDOMNode GetNamedItemNS(string aNSURI, string aName)
    {
        TElXMLDOMNode Result;
        {
            int I;
            Result = null;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        if (((this[Index].NamespaceURI == aNSURI)) && (this[Index].LocalName == aName))
                        {
                            Result = this[Index];
                            break;
                        }
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        return Result;
    }

    /// <summary>
    /// Applies the same document and attribute-ownership checks as SetNamedItem before searching.
    /// </summary>
    public TElXMLDOMNode SetNamedItemNS(TElXMLDOMNode arg)
    {
        TElXMLDOMNode Result;
        if (arg.fOwnerDocument != fOwnerDocument)
            throw new EXMLDOMWrongDocument(725049, "NamedNodeMap.SetNamedItemNS");
        if (arg.NodeType == 2)
        {
            if (((TElXMLDOMAttr)(arg)).fAttrOwner != null)
                throw new EXMLDOMInUseAttribute(725051, "NamedNodeMap.SetNamedItemNS");
            ((TElXMLDOMAttr)(arg)).fAttrOwner = this;
        }
        {
            int I;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        bool SameNamespace;
                        // Two nodes count as the same when their local names agree and either they
                        // share a non-empty namespace URI or their prefixes are equal. Two nodes
                        // with no namespace and the same prefix match; nodes sharing a non-empty
                        // URI match even with different prefixes.
                        SameNamespace = (this[Index].NamespaceURI == arg.NamespaceURI) && !string.IsNullOrEmpty(arg.NamespaceURI);
                        if ((SameNamespace || (this[Index].Prefix == arg.Prefix)) && (this[Index].LocalName == arg.LocalName))
                        {
                            Result = this[Index];
                            this[Index] = arg;
                            arg.fRelativeIndex = Index;
                            Result.fRelativeIndex = 0;
                            return Result;
                        }
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        arg.fRelativeIndex = Count;
        Add(arg);
        Result = null;
        return Result;
    }

    /// <summary>
    /// Uses the same removal and index renumbering as RemoveNamedItem, matched on exact
    /// NamespaceURI and LocalName; throws when nothing matches.
    /// </summary>
    public TElXMLDOMNode RemoveNamedItemNS(string aNSURI, string aName)
    {
        TElXMLDOMNode Result;
        {
            int I;
            I = Count - 1;
            {
                int Index = 0;
                if (Index <= I)
                    do
                    {
                        if (((this[Index].NamespaceURI == aNSURI)) && (this[Index].LocalName == aName))
                        {
                            Result = this[Index];
                            Result.fParentNode = null;
                            RemoveAt(Index);
                            for (int J = Index; J < Count; J++)
                                this[J].fRelativeIndex -= 1;
                            return Result;
                        }
                        ++Index;
                    } while (!(Index == I + 1));
            }
        }
        throw new EXMLDOMNotFound(725011, "NamedNodeMap.RemoveNamedItemNS");
    }
}

/// <summary>
/// Entity or character reference node, DOM node type 5. fNodeValue holds an entity name, a decimal
/// code, or a hex code marked with a leading '$'.
/// </summary>
public class TElXMLDOMEntityReference : TElXMLDOMNode
{
    protected internal string fNodeName;
    protected internal string fNodeValue;

    protected internal override int GetNodeType()
    {
        int Result;
        Result = 5;
        return Result;
    }

    protected internal override string GetLocalName()
    {
        string Result;
        Result = fNodeName;
        return Result;
    }

    protected internal override string GetNodeValue()
    {
        string Result;
        Result = fNodeValue;
        return Result;
    }

    protected internal override void SetNodeValue(string aValue)
    {
        fNodeValue = aValue;
    }

    protected internal TElXMLDOMEntityReference(TElXMLDOMDocument aOwner) : base(aOwner)
    {
        fNodeName = SBXMLDefs.__Global.EmptyXMLString;
        fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
    }

    /// <summary>
    /// Parses a reference that starts at '&amp;'. "&amp;#65;" stores "65", "&amp;#x41;" stores
    /// "$41", and "&amp;amp;" stores "amp"; the trailing ';' is required. If the text does not
    /// start with '&amp;', nothing is read and the result is false, but the length is still
    /// recorded.
    /// </summary>
    protected internal override bool ParseFromStream(short Mode, bool aReload)
    {
        bool Result;
        Result = false;
        // Unlike character data, a reload always repositions and reparses, with no Mode check.
        if (aReload)
        {
            Parser().sPos = fPosInStream;
            Parser().NextChar();
        }
        else fPosInStream = (int)(Parser().LastPos);
        if (Parser().CheckFor("&", false))
        {
            if (Parser().CheckFor("#", false))
            {
                if (Parser().CheckFor("x", false))
                    fNodeValue = "$" + Parser().GetWhile(8192);
                else fNodeValue = Parser().GetWhile(4096);
                // A '#' or '#x' with no digits after it is an error.
                if (((fNodeValue != null) ? fNodeValue.Length : 0) < 1)
                    Parser().RaiseExc("TElXMLDOMEntityReference: entity is empty");
            }
            else
            if (!Parser().GetNMtok(ref fNodeValue))
                Parser().RaiseExc("TElXMLDOMEntityReference: entity name expected");
            Parser().ExpectString(";");
            Result = true;
        }
        fLenInStream = (int)(Parser().LastPos - fPosInStream);
        return Result;
    }

    protected internal override void InternalSaveToStream(short aMethod)
    {
        string temp = null;
        int code;
        try
        {
            // Methods 0 and 5 write the reference back in reference form; every other method
            // writes the expanded or escaped character text instead.
            if ((aMethod == 0) || (aMethod == 5))
            {
                // A numeric value means a character reference. A leading '$' marks a hex
                // reference, so "$41" is written back as "&#x41;" and "65" as "&#65;". Names are
                // written back as "&name;".
                if (SBStrUtils.__Global.StrToIntDef(fNodeValue, -1) >= 0)
                {
                    if (fNodeValue[0] == '$')
                        temp = "#x" + SBStrUtils.__Global.StringSubstring(fNodeValue, 1, ((fNodeValue != null) ? fNodeValue.Length : 0) - 1);
                    else temp = "#" + fNodeValue;
                }
                else temp = fNodeValue;
                Parser().Write('&');
                Parser().Write(temp);
                Parser().Write(';');
                return;
            }
            // A numeric code is turned into its character, with escaping where needed. For
            // example, code 60 writes "&lt;" and code 13 falls under 32 and writes "&#xD;".
            code = SBStrUtils.__Global.StrToIntDef(fNodeValue, -1);
            if (code >= 0)
            {
                // A newline or tab inside an attribute is written as a character reference,
                // because an XML reader turns a literal one in an attribute value into a space. In
                // element text, it is written as is.
                if (code == 10)
                {
                    if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                        temp = "&#xA;";
                    else temp = "\n";
                }
                else
                if (code == 9)
                {
                    if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                        temp = "&#x9;";
                    else temp = "\t";
                }
                else
                if (code < 32)
                    temp = "&#x" + SBUtils.__Global.IntToHex(code, 0).ToUpper() + ";";
                else
                if (code == 38)
                    temp = "&amp;";
                else
                if (code == 60)
                    temp = "&lt;";
                else
                if (code == 34)
                {
                    // A double quote is escaped only inside an attribute, while '>' is escaped
                    // only outside one.
                    if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                        temp = "&quot;";
                    else temp = "\"";
                }
                else
                if (code == 62)
                {
                    if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                        temp = ">";
                    else temp = "&gt;";
                }
                else temp = new string((char)(code), 1);
            }
            else
            if (fNodeValue == "apos")
                temp = "'";
            else
            if (((fNodeValue == "amp")) || (fNodeValue == "lt"))
                temp = "&" + fNodeValue + ";";
            else
            if (fNodeValue == "quot")
            {
                if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                    temp = "&quot;";
                else temp = "\"";
            }
            else
            if (fNodeValue == "gt")
            {
                if ((fParentNode != null) && (fParentNode is TElXMLDOMAttr))
                    temp = ">";
                else temp = "&gt;";
            }
            else temp = fOwnerDocument.LookupEntityByRef(fNodeValue);
            Parser().Write(temp);
        }
        finally
        {
            // temp is released on every exit path, including the early return for methods 0 and 5.
            SBUtils.__Global.ReleaseString(ref temp);
        }
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref fNodeName);

        SBUtils.__Global.ReleaseString(ref fNodeValue);

        base.Destroy();
    }

    /// <summary>
    /// Deep is ignored; only fNodeValue is copied into a new node owned by aCloneOwner.
    /// </summary>
    public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
    {
        TElXMLDOMNode Result;
        Result = new TElXMLDOMEntityReference(aCloneOwner);
        ((Result) as TElXMLDOMEntityReference).fNodeValue = fNodeValue;
        return Result;
    }
}

} // namespace SBXMLCore
