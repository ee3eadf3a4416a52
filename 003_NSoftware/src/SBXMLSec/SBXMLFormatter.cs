/*
 * Builds DOM trees through a formatter that, when handlers are attached, lets caller code decorate
 * each element and text node as it is added. Each append or insert override extends a
 * slash-separated path with the parent's prefixed name and raises a depth counter, calls the
 * handler, restores both, and then attaches the node along with any prefix or suffix text the
 * handler returned. Nested calls made while a child serializes itself see the longer path and
 * higher depth, and push, pop and clear keep this state across calls. With no handler attached,
 * each override defers to the base formatter. A second class holds a property's identifier, target
 * and DOM element, and it frees that element on destroy only if it owns it.
 */
#pragma warning disable 219, 660, 661

namespace SBXMLSec
{
    public class TElXMLFormatter : SBXMLCore.TElXMLCustomFormatter
    {
        /// <summary>
        /// Nesting depth passed to handlers; each override raises it around its handler call and
        /// lowers it again in a finally block, so a throwing handler leaves it unchanged.
        /// </summary>
        protected int FLevel;
        
        /// <summary>
        /// Slash-separated chain of prefixed element names, such as "/ds:Signature/ds:SignedInfo";
        /// it is rebuilt from a saved copy after each handler call rather than trimmed.
        /// </summary>
        protected string FPath;
        
        #region Handlers' Support
        /// <summary>
        /// Element handler; once set, it switches every element append and insert override below
        /// from the base behaviour to the handler path.
        /// </summary>
        protected TSBXMLFormatElementEvent FOnFormatElement;
        
        public TSBXMLFormatElementEvent OnFormatElement
        {
            get { return FOnFormatElement; }
            set { FOnFormatElement = value; }
            
        }
        
        /// <summary>
        /// Text handler; it switches InternalAppendText to the handler path and is one of the two
        /// triggers for InternalAppendElementWithText.
        /// </summary>
        protected TSBXMLFormatTextEvent FOnFormatText;
        
        public TSBXMLFormatTextEvent OnFormatText
        {
            get { return FOnFormatText; }
            set { FOnFormatText = value; }
            
        }
        
        #endregion
        
        
        /// <summary>
        /// Returns the name used in path segments. For the namespaces listed it uses a fixed prefix
        /// plus the local name, whatever prefix the element actually has. For example, local name
        /// "Reference" in the first namespace gives "ds:Reference". Other namespaces fall back to
        /// NodeName, and a null element gives the empty XML string.
        /// </summary>
        protected string GetElementName(SBXMLCore.TElXMLDOMElement Element)
        {
            string Result;
            if (Element == null)
            {
                Result = SBXMLDefs.__Global.EmptyXMLString;
                return Result;
            }
            
            // Plain string comparisons with no normalisation, so a URI that differs even by a
            // trailing character falls through to NodeName.
            if (Element.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
                Result = "ds:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://www.w3.org/2001/04/xmlenc#")
                Result = "xenc:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://www.w3.org/2002/07/decrypt#")
                Result = "http://www.w3.org/2002/07/decrypt#:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://www.w3.org/2001/10/xml-exc-c14n#")
                Result = "ec:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://www.w3.org/2002/06/xmldsig-filter2")
                Result = "xf:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.1.1#")
                Result = "xades_v111:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.2.2#")
                Result = "xades_v122:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.3.2#")
                Result = "xades_v132:" + Element.LocalName;
            else
            if (Element.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")
                Result = "xades_v141:" + Element.LocalName;
            else
            Result = Element.NodeName;
            
            return Result;
        }
        
        /// <summary>
        /// Appends an already-built element. The path is extended before logging so the dump shows
        /// the same path the handler receives.
        /// </summary>
        protected override void InternalAppendElement(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMElement Child)
        {
            if (FOnFormatElement != null)
            {
                string DummyPref = SBXMLDefs.__Global.EmptyXMLString;
                string DummySusf = SBXMLDefs.__Global.EmptyXMLString;
                // The saved path is what the finally block puts back, so siblings appended one
                // after another each get their parent's path, not one another's.
                string OldPath = FPath;
                try
                {
                    // GetElementName handles a null parent, so the path gets an empty last segment
                    // in that case.
                    FPath = FPath + "/" + GetElementName(Parent);
                    FLevel++;
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        if (Child != null)
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Child: " + Child.NodeName);
                        if (Parent != null)
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Parent: " + Parent.NodeName);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Path: " + FPath);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Level: " + SBStrUtils.__Global.IntToStr(Level));
                    }
                    
                    try
                    {
                        // The handler may fill the prefix and suffix by ref; both start as the
                        // empty XML string, and nothing is added for empty or null values.
                        FOnFormatElement(this, Child, FLevel, FPath, ref DummyPref, ref DummySusf);
                    }
                    finally
                    {
                        FPath = OldPath;
                        FLevel--;
                    }
                    
                    // Prefix text goes into the parent before the child is appended, so it sits
                    // just ahead of the child among the parent's children.
                    if ((DummyPref != null ? DummyPref.Length : 0) > 0)
                        SBXMLUtils.__Global.AddTextToXMLElement(DummyPref, Parent);
                    
                    // Unlike the other overrides, this call is not guarded by a null check on
                    // Parent.
                    Parent.AppendChild(Child);
                    // Suffix text is added to the child itself after it is attached, not to the
                    // parent.
                    if ((DummySusf != null ? DummySusf.Length : 0) > 0)
                        SBXMLUtils.__Global.AddTextToXMLElement(DummySusf, Child);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref DummyPref);
                    SBUtils.__Global.ReleaseString(ref DummySusf);
                    SBUtils.__Global.ReleaseString(ref OldPath);
                }
            }
            else
                base.InternalAppendElement(Parent, Child);
            
        }
        
        /// <summary>
        /// Builds the child by calling its SaveToXML with this formatter. Path and level are raised
        /// first, so any appends made inside that call are nested one level deeper under this
        /// parent.
        /// </summary>
        protected override SBXMLCore.TElXMLDOMElement InternalAppendElement(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLCustomElement Child, SBXMLCore.TElXMLDOMDocument Document)
        {
            SBXMLCore.TElXMLDOMElement Result;
            if (FOnFormatElement != null)
            {
                string DummyPref;
                string DummySusf;
                DummyPref = SBXMLDefs.__Global.EmptyXMLString;
                DummySusf = SBXMLDefs.__Global.EmptyXMLString;
                string OldPath = FPath;
                try
                {
                    // With no parent, the path keeps its current value, but the level is still
                    // raised.
                    if (Parent != null)
                    {
                        FPath = FPath + "/" + GetElementName(Parent);
                    }
                    
                    FLevel++;
                    try
                    {
                        // SaveToXML runs inside the inner try, so the path and level are restored
                        // even if serialization throws.
                        Result = Child.SaveToXML(Document, this);
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            if (Result != null)
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Child: " + Result.NodeName);
                            if (Parent != null)
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Parent: " + Parent.NodeName);
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Path: " + FPath);
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElement", "Level: " + SBStrUtils.__Global.IntToStr(Level));
                        }
                        
                        // A null result returns at once; the finally blocks still restore path and
                        // level and release the strings, and the handler is not called.
                        if (Result == null)
                            return Result;
                        
                        // The handler receives the element that was just built, not the custom
                        // element object.
                        FOnFormatElement(this, Result, FLevel, FPath, ref DummyPref, ref DummySusf);
                    }
                    finally
                    {
                        FPath = OldPath;
                        FLevel--;
                    }
                    
                    // Without a parent, the result is neither attached nor given prefix text; only
                    // the suffix is applied before it is returned.
                    if (Parent != null)
                    {
                        if ((DummyPref != null ? DummyPref.Length : 0) > 0)
                            SBXMLUtils.__Global.AddTextToXMLElement(DummyPref, Parent);
                        Parent.AppendChild(Result);
                    }
                    
                    if ((DummySusf != null ? DummySusf.Length : 0) > 0)
                        SBXMLUtils.__Global.AddTextToXMLElement(DummySusf, Result);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref DummyPref);
                    SBUtils.__Global.ReleaseString(ref DummySusf);
                    SBUtils.__Global.ReleaseString(ref OldPath);
                }
            }
            else
                Result = base.InternalAppendElement(Parent, Child, Document);
            // Both branches return the element built for the child, which the caller can attach
            // itself when no parent was given.
            return Result;
        }
        
        /// <summary>
        /// Runs the custom path when either handler is set. If only the text handler is set, the
        /// element handler is skipped, the prefix and suffix stay empty, and the child is still
        /// attached.
        /// </summary>
        protected override void InternalAppendElementWithText(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMElement Child, string ChildText, short ChildTextType)
        {
            if (FOnFormatElement != null || FOnFormatText != null)
            {
                string DummyPref;
                string DummySusf;
                DummyPref = SBXMLDefs.__Global.EmptyXMLString;
                DummySusf = SBXMLDefs.__Global.EmptyXMLString;
                string OldPath = FPath;
                try
                {
                    FPath = FPath + "/" + GetElementName(Parent);
                    FLevel++;
                    try
                    {
                        // Text is put into the child through the base formatter's static helper,
                        // passing this formatter, before the element handler runs, so the handler
                        // sees the child with its text.
                        SBXMLCore.TElXMLCustomFormatter.AppendText(this, Child, ChildText, ChildTextType);
                        if (FOnFormatElement != null)
                        {
                            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                            {
                                if (Child != null)
                                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Child: " + Child.NodeName);
                                if (Parent != null)
                                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Parent: " + Parent.NodeName);
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Path: " + FPath);
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendElementWithText", "Level: " + SBStrUtils.__Global.IntToStr(Level));
                            }
                            
                            FOnFormatElement(this, Child, FLevel, FPath, ref DummyPref, ref DummySusf);
                        }
                    }
                    finally
                    {
                        FPath = OldPath;
                        FLevel--;
                    }
                    
                    // Prefix placement and attachment are skipped when Parent is null, but the
                    // suffix below is still applied to the child.
                    if (Parent != null)
                    {
                        if ((DummyPref != null ? DummyPref.Length : 0) > 0)
                            SBXMLUtils.__Global.AddTextToXMLElement(DummyPref, Parent);
                        Parent.AppendChild(Child);
                    }
                    
                    if ((DummySusf != null ? DummySusf.Length : 0) > 0)
                        SBXMLUtils.__Global.AddTextToXMLElement(DummySusf, Child);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref DummyPref);
                    SBUtils.__Global.ReleaseString(ref DummySusf);
                    SBUtils.__Global.ReleaseString(ref OldPath);
                }
            }
            else
                base.InternalAppendElementWithText(Parent, Child, ChildText, ChildTextType);
            
        }
        
        /// <summary>
        /// Adds text to a parent after letting the text handler rewrite it by ref; whatever string
        /// the handler leaves is what gets added.
        /// </summary>
        protected override void InternalAppendText(SBXMLCore.TElXMLDOMElement Parent, string Text, short TextType)
        {
            if (FOnFormatText != null)
            {
                // Starts from the caller's text, so a handler that changes nothing adds the
                // original text unchanged.
                string DummyValue = Text;
                string OldPath = FPath;
                try
                {
                    // The level is raised even though no element is created, so text reports one
                    // level below its parent, matching how child elements are reported.
                    FPath = FPath + "/" + GetElementName(Parent);
                    FLevel++;
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        if (Parent != null)
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Parent: " + Parent.NodeName);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Text: " + Text);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Path: " + FPath);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalAppendText", "Level: " + SBStrUtils.__Global.IntToStr(Level));
                    }
                    
                    try
                    {
                        FOnFormatText(this, ref DummyValue, TextType, FLevel, FPath);
                    }
                    finally
                    {
                        FPath = OldPath;
                        FLevel--;
                    }
                    
                    // Called after the path and level are restored, and unconditionally, unlike
                    // the length-checked prefix and suffix in the element overrides.
                    SBXMLUtils.__Global.AddTextToXMLElement(DummyValue, Parent);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref DummyValue);
                    SBUtils.__Global.ReleaseString(ref OldPath);
                }
            }
            else
                base.InternalAppendText(Parent, Text, TextType);
            
        }
        
        /// <summary>
        /// Inserts an existing element before a reference node, using the same handler sequence as
        /// InternalAppendElement but with positioned insertion.
        /// </summary>
        protected override void InternalInsertBefore(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMNode ChildRef, SBXMLCore.TElXMLDOMElement Child)
        {
            if (FOnFormatElement != null)
            {
                string DummyPref = SBXMLDefs.__Global.EmptyXMLString;
                string DummySusf = SBXMLDefs.__Global.EmptyXMLString;
                string OldPath = FPath;
                try
                {
                    FPath = FPath + "/" + GetElementName(Parent);
                    FLevel++;
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        if (Child != null)
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Child: " + Child.NodeName);
                        if (ChildRef != null)
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "ChildRef: " + ChildRef.NodeName);
                        if (Parent != null)
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Parent: " + Parent.NodeName);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Path: " + FPath);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Level: " + SBStrUtils.__Global.IntToStr(Level));
                    }
                    
                    try
                    {
                        FOnFormatElement(this, Child, FLevel, FPath, ref DummyPref, ref DummySusf);
                    }
                    finally
                    {
                        FPath = OldPath;
                        FLevel--;
                    }
                    
                    if (Parent != null)
                    {
                        // Prefix text is inserted before the reference node, and the child is then
                        // inserted before the same node, so the final order is prefix, child,
                        // reference.
                        if ((DummyPref != null ? DummyPref.Length : 0) > 0)
                            SBXMLUtils.__Global.InsertTextBeforeXMLElement(DummyPref, Parent, ChildRef);
                        Parent.InsertBefore(Child, ChildRef);
                    }
                    
                    if ((DummySusf != null ? DummySusf.Length : 0) > 0)
                        SBXMLUtils.__Global.AddTextToXMLElement(DummySusf, Child);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref DummyPref);
                    SBUtils.__Global.ReleaseString(ref DummySusf);
                    SBUtils.__Global.ReleaseString(ref OldPath);
                }
            }
            else
                base.InternalInsertBefore(Parent, ChildRef, Child);
            
        }
        
        /// <summary>
        /// Builds the child with SaveToXML as in the append overload with a document, then inserts
        /// it before the reference node. Here the path is extended even when Parent is null.
        /// </summary>
        protected override SBXMLCore.TElXMLDOMElement InternalInsertBefore(SBXMLCore.TElXMLDOMElement Parent, SBXMLCore.TElXMLDOMNode ChildRef, SBXMLCore.TElXMLCustomElement Child, SBXMLCore.TElXMLDOMDocument Document)
        {
            SBXMLCore.TElXMLDOMElement Result;
            if (FOnFormatElement != null)
            {
                string DummyPref;
                string DummySusf;
                DummyPref = SBXMLDefs.__Global.EmptyXMLString;
                DummySusf = SBXMLDefs.__Global.EmptyXMLString;
                string OldPath = FPath;
                try
                {
                    FPath = FPath + "/" + GetElementName(Parent);
                    FLevel++;
                    try
                    {
                        Result = Child.SaveToXML(Document, this);
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        {
                            if (Result != null)
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Child: " + Result.NodeName);
                            if (ChildRef != null)
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "ChildRef: " + ChildRef.NodeName);
                            if (Parent != null)
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Parent: " + Parent.NodeName);
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Path: " + FPath);
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "XML", "SBXMLSec", "TElXMLFormatter", "InternalInsertBefore", "Level: " + SBStrUtils.__Global.IntToStr(Level));
                        }
                        
                        // A null result from SaveToXML ends the call with null; the finally blocks
                        // still restore state and release the strings.
                        if (Result == null)
                            return Result;
                        
                        FOnFormatElement(this, Result, FLevel, FPath, ref DummyPref, ref DummySusf);
                    }
                    finally
                    {
                        FPath = OldPath;
                        FLevel--;
                    }
                    
                    if (Parent != null)
                    {
                        if ((DummyPref != null ? DummyPref.Length : 0) > 0)
                            SBXMLUtils.__Global.InsertTextBeforeXMLElement(DummyPref, Parent, ChildRef);
                        // Inserted only when a parent exists; otherwise the built element is
                        // returned detached, carrying only its suffix text.
                        Parent.InsertBefore(Result, ChildRef);
                    }
                    
                    if ((DummySusf != null ? DummySusf.Length : 0) > 0)
                        SBXMLUtils.__Global.AddTextToXMLElement(DummySusf, Result);
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref DummyPref);
                    SBUtils.__Global.ReleaseString(ref DummySusf);
                    SBUtils.__Global.ReleaseString(ref OldPath);
                }
            }
            else
                Result = base.InternalInsertBefore(Parent, ChildRef, Child, Document);
            return Result;
        }
        
        /// <summary>
        /// Resets depth to zero and the path to the empty XML string, leaving handlers attached.
        /// </summary>
        protected override void InternalClear()
        {
            FLevel = 0;
            FPath = SBXMLDefs.__Global.EmptyXMLString;
        }
        
        /// <summary>
        /// Push and Pop let the base formatter mark entering and leaving an element outside the
        /// override calls. A null element raises the level without adding a path segment.
        /// </summary>
        protected override void InternalPush(SBXMLCore.TElXMLDOMElement Element)
        {
            FLevel++;
            if (Element != null)
                FPath = FPath + "/" + GetElementName(Element);
        }
        
        /// <summary>
        /// Lowers the level and strips the last path segment. It scans back from the end to the
        /// last '/' and keeps the text before it; for example, "/ds:A/ds:B" has its last slash at
        /// index 5, giving "/ds:A". A path with no slash, or an empty path, becomes "".
        /// </summary>
        protected override void InternalPop()
        {
            FLevel--;
            // A null path gives -1 here, so the loop is skipped and the path becomes "".
            int i = (FPath != null ? FPath.Length : 0) - 1;
            while (i >= 0 && FPath[i] != '/')
                i--;
            
            if (i >= 0)
                FPath = SBStrUtils.__Global.StringSubstring(FPath, 0, i - 0);
            else
                FPath = "";
        }
        
        /// <summary>
        /// Starts at depth zero with an empty path, the same state InternalClear produces.
        /// </summary>
        public TElXMLFormatter() : base()
        {
            FPath = SBXMLDefs.__Global.EmptyXMLString;
            FLevel = 0;
        }
        
        /// <summary>
        /// Releases the path string before the base destroy runs.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FPath);
            base.Destroy();
        }
        
        /// <summary>
        /// Exposes the depth counter, which the dump lines read; setting it has no range check and
        /// affects the levels handlers receive until the next Clear.
        /// </summary>
        public int Level
        {
            get
            {
                return FLevel;
            }
            
            set
            {
                FLevel = value;
            }
            
        }
        
        /// <summary>
        /// Path can be replaced from outside; later overrides append segments to whatever value is
        /// set here, and InternalPop trims it at its last '/'.
        /// </summary>
        public string Path
        {
            get
            {
                return FPath;
            }
            
            set
            {
                FPath = value;
            }
            
        }
    }
    
}
namespace SBXMLSec
{
    /// <summary>
    /// Holds a property's ID, its target, and the DOM element that represents it. The ownership
    /// flag decides whether Destroy frees that element or only drops the reference.
    /// </summary>
    public class TElXMLProperty : SBBaseClasses.TSBDisposableBase
    {
        protected string FID;
        
        protected string FTarget;
        
        protected SBXMLCore.TElXMLDOMElement FPropertyNode;
        
        /// <summary>
        /// When true, the property node is freed in Destroy; it defaults to false, so a node that
        /// is only assigned is left to its other holders.
        /// </summary>
        protected bool FOwnPropertyNode;
        
        public TElXMLProperty() : base()
        {
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FTarget = SBXMLDefs.__Global.EmptyXMLString;
            FPropertyNode = null;
            FOwnPropertyNode = false;
        }
        
        public override void Destroy()
        {
            if (FOwnPropertyNode)
            {
                // A temporary object variable is used because a ref argument must match the
                // parameter type exactly; whatever the helper leaves in it is cast back into the
                // field.
                object PropertyNodeObject = FPropertyNode;
                SBUtils.__Global.FreeAndNil(ref PropertyNodeObject);
                FPropertyNode = (SBXMLCore.TElXMLDOMElement) PropertyNodeObject;
            }
            else
                FPropertyNode = null;
            SBUtils.__Global.ReleaseString(ref FID);
            SBUtils.__Global.ReleaseString(ref FTarget);
            base.Destroy();
        }
        
        public string ID
        {
            get
            {
                return FID;
            }
            
            set
            {
                FID = value;
            }
            
        }
        
        public string Target
        {
            get
            {
                return FTarget;
            }
            
            set
            {
                FTarget = value;
            }
            
        }
        
        /// <summary>
        /// Assigning replaces the reference without freeing the previous node and without changing
        /// OwnPropertyNode, so set ownership to match the new node.
        /// </summary>
        public SBXMLCore.TElXMLDOMElement PropertyNode
        {
            get
            {
                return FPropertyNode;
            }
            
            set
            {
                FPropertyNode = value;
            }
            
        }
        
        /// <summary>
        /// Must be set to true for Destroy to free the node; it can be changed at any time, and
        /// only its value when Destroy runs counts.
        /// </summary>
        public bool OwnPropertyNode
        {
            get
            {
                return FOwnPropertyNode;
            }
            
            set
            {
                FOwnPropertyNode = value;
            }
            
        }
    }
    
}
