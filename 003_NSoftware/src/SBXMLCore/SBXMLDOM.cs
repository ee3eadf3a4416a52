/*
 * Holds an XML document as the root node of a DOM tree. It keeps its own first and last child
 * links, creates nodes owned by this document, and loads and saves through a parser and codec
 * pair. Loading discards any old state and builds a UTF-8 codec over the stream plus a
 * TElXMLParser. ParseStartUp then reads the XML declaration, which may swap the codec, and
 * ParseInnerXMLFromStream appends top-level nodes until input ends. Saving puts an output codec on
 * the parser's fOEnc, writes the declaration and then the children. InnerXML reuses the same
 * parser by swapping a string codec in and out, so fEnc and fParser are state shared by all these
 * paths.
 */
using System;
using System.IO;

using SBUtils;
using SBXMLCharsets;

namespace SBXMLCore
{
public class TElXMLDOMDocument : TElXMLDOMNode
{
  /// <summary>
  /// Only assigned by the constructor (null) and copied by Clone; exposed through Impl.
  /// </summary>
  protected internal TElXMLDOMImplementation fImplementation;
  /// <summary>
  /// ParseStartUp resets this to empty before reading, so a loaded document without a declaration
  /// has an empty version, which InternalSaveToStream handles as a special case.
  /// </summary>
  protected internal string FXMLVersion;
  /// <summary>
  /// Value of the declaration's encoding pseudo-attribute, or empty when none was read.
  /// </summary>
  protected internal string FOriginalEncoding;
  /// <summary>
  /// -1 means no standalone value was read, 0 means "no" and 1 means "yes"; only values of 0 or
  /// more are written back on save.
  /// </summary>
  protected internal int FStandAlone;
  /// <summary>
  /// Codec the parser reads input from; SetInnerXML points it at a string codec for the duration of
  /// the parse.
  /// </summary>
  protected internal TElXMLCodec fEnc;
  /// <summary>
  /// Each load creates a new one, and the save and inner-XML paths create one on demand; output is
  /// written through its fOEnc.
  /// </summary>
  protected internal TElXMLParser fParser;
  /// <summary>
  /// Applied to the output codec when SaveToStream builds its own codec; a codec passed in by the
  /// caller keeps its own setting.
  /// </summary>
  protected internal bool FWriteBOM;
  protected internal TElXMLNamespaceMap FDefaultNSMap;
  /// <summary>
  /// Built once in the constructor with prefix xmlns, name xml and the XML namespace URI as its
  /// value.
  /// </summary>
  protected internal TElXMLDOMAttr FXmlNS;
  /// <summary>
  /// The document stores its children here, and the overridden accessors below read and write these
  /// links instead of the base ones.
  /// </summary>
  protected internal TElXMLDOMNode fFirstChild;
  protected internal TElXMLDOMNode fLastChild;
  protected internal TElXMLDOMNodeList fChildNodes;


  /// <summary>
  /// Returns the DOM node type code for a document, paired with the "#document" name below.
  /// </summary>
  protected internal override int GetNodeType()
  {
    int Result = 9;
    return Result;
  }
 

  protected internal override string GetLocalName()
  {
    string Result = "#document";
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
  
  
/// <summary>
/// Base clearing runs first, then the local links are dropped so FirstChild and LastChild no longer
/// point at removed nodes.
/// </summary>
protected internal override void ClearChilds()
{
  base.ClearChilds();
  fFirstChild = null;
  fLastChild = null;
}


/// <summary>
/// Created with a "*" filter on first request and cached, so repeated calls return the same list;
/// Destroy frees it.
/// </summary>
protected internal override TElXMLDOMNodeList GetChildNodes()
{
  if (fChildNodes == null) {
  	fChildNodes = new TElXMLDOMNodeList(this, "*", false);
  }
  TElXMLDOMNodeList Result = this.fChildNodes;
  return Result;
}


/// <summary>
/// Reads top-level content until the input ends and appends each piece as a child. CheckForMulti
/// selects one of four markers on each round. Anything else is read as text with GetWhile(1), and
/// an empty read raises "element expected", so input that matches no case never yields an empty
/// text node.
/// </summary>
protected internal void ParseInnerXMLFromStream(short Mode)
{
  TElXMLDOMNode node;
  string text = null;

  try {
    node = null;
    bool HasDTD = false;
    while (true) {
      // At end of input, if the parser reports its last character as not used, an empty text node
      // is appended and parsed from the stream before the loop stops.
      if (Parser().sEOF()) {
        if (!Parser().FLastCharUsed) {
          node = this.fOwnerDocument.CreateTextNode("");
          AppendChild(node);
          if (!node.ParseFromStream(Mode, false)) {
            Parser().RaiseExc("TElXMLDOMDocument: parsing error");
          }

        }

        break;
      }

      int subm = Parser().CheckForMulti(new int[] {35, 8, 10, 4}, true);
      object acc;
      if (subm == 35) {
        // Only one document type is accepted; a second raises.
        if (HasDTD) {
          Parser().RaiseExc("TElXMLDOMDocument: duplicate DTD");
        }

        node = new TElXMLDOMDocumentType(this);
        // A node that fails to parse is freed before the exception is raised, so it is never
        // appended.
        if (!node.ParseFromStream(Mode, false)) {
          acc = node;
          SBUtils.__Global.FreeAndNil(ref acc);
          node = (TElXMLDOMNode) acc;
          Parser().RaiseExc("TElXMLDOMDocument: DTD parsing error");
        }

        HasDTD = true;
        AppendChild(node);
      }
      else {
        if (subm == 8) {
          // The single-space target and name only satisfy the non-empty checks in the factories;
          // the node then parses itself from the stream in the shared step below.
          node = CreateProcessingInstruction(" ", "");
        }
        else if (subm == 10) {
          node = CreateComment("");
        }
        else if (subm == 4) {
          node = CreateElementNS("", " ");
        }
        else {
          text = Parser().GetWhile(1);
          try {
            string str = text;
            int len;
            if (str != null) {
              len = str.Length;
            }
            else {
              len = 0;
            }

            if (len == 0) {
              Parser().RaiseExc("TElXMLDOMDocument: element expected");
            }

            AppendChild(fOwnerDocument.CreateTextNode(text));
          }
          finally {
            SBUtils.__Global.ReleaseString(ref text);
          }

          // Text is already consumed and appended, so the shared ParseFromStream step is skipped.
          continue;
        }

        if (!node.ParseFromStream(Mode, false)) {
          acc = node;
          SBUtils.__Global.FreeAndNil(ref acc);
          node = (TElXMLDOMNode) acc;
          Parser().RaiseExc("TElXMLDOMDocument: parsing error");
        }

        AppendChild(node);
      }
    }

  }
  finally {
    SBUtils.__Global.ReleaseString(ref text);
  }
}


/// <summary>
/// With aReload the children are reloaded. Otherwise the declaration is read first, because
/// ParseStartUp may replace fEnc and the parser's document codec before any content is read. The
/// result is always true; errors surface through RaiseExc rather than through the return value.
/// </summary>
protected internal override bool ParseFromStream(short Mode, bool aReload)
{
  TElXMLDOMDocument This = this;
  if (aReload) {
    ReloadChildrenFromStream(Mode);
  }
  else {
    This.ParseStartUp();
    This.ParseInnerXMLFromStream(Mode);
  }

  bool Result = true;
  return Result;
}


/// <summary>
/// Writes to the parser's fOEnc, or to fEnc when fOEnc is null. Methods 1, 2, 3, 4, 6 and 7 are
/// canonical forms, as the error text shows. They require utf-8 or utf-16, compared
/// case-insensitively, and never get a declaration. For example, method 1 with "ISO-8859-1" throws,
/// while method 0 with the same encoding writes a declaration.
/// </summary>
protected internal override void InternalSaveToStream(short aMethod)
{
  string enc = null;
  string sv = null;
  try {
    if (Parser().fOEnc != null) {
      Parser().fOEnc.WriteStartup();
    }
    else {
      fEnc.WriteStartup();
    }

    if (Parser().fOEnc != null) {
      enc = Parser().fOEnc.Name;
    }
    else {
      enc = fEnc.Name;
    }

    if (((aMethod == 1) || (aMethod == 2) || (aMethod == 3) || (aMethod == 4) || (aMethod == 6) || (aMethod == 7)) && (SBStrUtils.__Global.StringToLowerInvariant(enc) != "utf-8") && (SBStrUtils.__Global.StringToLowerInvariant(enc) != "utf-16")) {
      throw new SBXMLDefs.EElXMLEncodingError(725055, "Canonical form must be encoded in UTF-8");
    }

    sv = FXMLVersion;
    {
      string version = sv;
      int versionLen;
      if (version != null) {
        versionLen = version.Length;
      }
      else {
        versionLen = 0;
      }

      // An empty version still produces a "1.0" declaration when the output encoding differs from
      // the original. Original "" with output "utf-16" gives 1.0; original "" with output "UTF-8"
      // gives none; original "latin1" with output "utf-8" gives 1.0.
      if ((versionLen == 0) && (SBStrUtils.__Global.StringToLowerInvariant(FOriginalEncoding) != SBStrUtils.__Global.StringToLowerInvariant(enc)) && ((((FOriginalEncoding != null) ? FOriginalEncoding.Length : 0) > 0) || ((((FOriginalEncoding != null) ? FOriginalEncoding.Length : 0) == 0) && (SBStrUtils.__Global.StringToLowerInvariant(enc) != "utf-8")))) {
        sv = "1.0";
      }
    }

    {
      string version = sv;
      int versionLen;
      if (version != null) {
        versionLen = version.Length;
      }
      else {
        versionLen = 0;
      }

      // Only non-canonical methods write the declaration, and only when a version exists.
      if ((versionLen > 0) && (aMethod != 1) && (aMethod != 2) && (aMethod != 3) && (aMethod != 4) && (aMethod != 6) && (aMethod != 7)) {
        Parser().Write("<?xml version=\"" + sv + "\"");
        {
          string encName = enc;
          int encLen;
          if (encName != null) {
            encLen = encName.Length;
          }
          else {
            encLen = 0;
          }

          if (encLen > 0) {
            Parser().Write(" encoding=\"" + enc + "\"");
          }

        }

        // FStandAlone stays -1 unless a standalone value was parsed, so the attribute is written
        // only for a parsed value.
        if (FStandAlone > -1) {
          Parser().Write(" standalone=\"" + GetStandAloneValue() + "\"");
        }

        Parser().Write("?>");
        // Methods 0 and 5 put no newline after "?>"; every other method that writes a declaration
        // adds one.
        if ((aMethod != 0) && (aMethod != 5)) {
          Parser().Write('\n');
        }

      }

    }

    SaveChildrenToStream(aMethod);
  }
  finally {
    SBUtils.__Global.ReleaseString(ref enc);
    SBUtils.__Global.ReleaseString(ref sv);
  }
}


/// <summary>
/// Scans only top-level children and returns the first with node type 1 as an element, or null when
/// there is none.
/// </summary>
protected internal TElXMLDOMElement GetDocumentElement()
{
  TElXMLDOMDocument This = this;
  TElXMLDOMNode cn;
  TElXMLDOMElement Result = null;
  for (cn = This.FirstChild; cn != null; cn = cn.NextSibling) {
    if (cn.NodeType == 1) {
      Result = cn as TElXMLDOMElement;
      return Result;
    }
  }

  return Result;
}

/// <summary>
/// Scanning stops at the first node of type 1, so a document type that comes after the root element
/// is not found.
/// </summary>
protected internal TElXMLDOMDocumentType GetDocumentType()
{
  TElXMLDOMDocument This = this;
  TElXMLDOMNode cn;
  TElXMLDOMDocumentType Result = null;
  for (cn = This.FirstChild; cn != null; cn = cn.NextSibling) {
    if (cn.NodeType == 10) {
      Result = cn as TElXMLDOMDocumentType;
      return Result;
    }
    else if (cn.NodeType == 1) {
      return Result;
    }
  }

  return Result;
}

/// <summary>
/// Serializes each child with method 0 into a string codec attached as the parser's fOEnc. This
/// leaves out the declaration that the document's own InternalSaveToStream would write. A parser
/// created here stays in fParser afterwards.
/// </summary>
protected internal string GetInnerXML()
{
  TElXMLDOMDocument This = this;
  TElXMLStringCodec prevEnc;
  TElXMLDOMNode cn;
  string Result;
  if (!HasChildNodes()) {
    Result = "";
    return Result;
  }

  if (fParser == null) {
    fParser = new TElXMLParser(This.OwnerDocument, false, "", true);
  }

  prevEnc = new TElXMLStringCodec();
  {
    object acc;
    try {
      fParser.fOEnc = prevEnc;
      for (cn = fFirstChild; cn != null; cn = cn.NextSibling) {
        cn.InternalSaveToStream(0);
      }

      Result = prevEnc.Data;
    }
    finally {
      fParser.fOEnc = null;
      acc = prevEnc;
      SBUtils.__Global.FreeAndNil(ref acc);
      prevEnc = (TElXMLStringCodec) acc;
    }

  }

  return Result;
}


/// <summary>
/// Replaces all children with the nodes parsed from Value; a null or empty Value just leaves the
/// document empty.
/// </summary>
protected internal void SetInnerXML(string Value)
{
  TElXMLDOMDocument This = this;
  TElXMLDOMNode node, nnode;
  TElXMLCodec cenc;
  TElXMLStringCodec senc;
  bool localParser;
  int clpos;
  object acc;
  if (HasChildNodes()) {
    {
      node = fFirstChild;
      while (node != null) {
        // NextSibling is read before the node is freed, because the freed node's link is not used
        // afterwards.
        nnode = node.NextSibling;
        acc = node;
        SBUtils.__Global.FreeAndNil(ref acc);
        node = (TElXMLDOMNode) acc;
        node = nnode;
      }

    }

    fFirstChild = null;
    fLastChild = null;
  }

  {
    string valueStr = Value;
    int valueLen;
    if (Value != null) {
      valueLen = valueStr.Length;
    }
    else {
      valueLen = 0;
    }

    if (valueLen == 0) {
      return;
    }

  }

  // A parser created here is freed at the end; an existing parser is reused, and its position is
  // saved in clpos so it can be restored.
  if (fParser == null) {
    fParser = new TElXMLParser(This.OwnerDocument, false, "", true);
    localParser = true;
  }
  else {
    localParser = false;
  }

  clpos = 0;
  cenc = fEnc;
  senc = new TElXMLStringCodec();
  {
    try {
      // The string codec becomes both fEnc and the parser's document codec, sPos is reset to 0,
      // and NextChar loads the first character before parsing in mode 7.
      senc.Data = Value;
      clpos = (int) fParser.LastPos;
      fEnc = senc;
      fParser.fDocEnc = senc;
      fParser.sPos = 0;
      fParser.NextChar();
      This.ParseInnerXMLFromStream(7);
    }
    finally {
      // fOwnerDocument is this document (set in the constructor), so this restores fEnc. Because
      // it runs in the finally, a parse error still returns the parser to the old codec; the read
      // position is restored only when there was an old codec.
      fOwnerDocument.fEnc = cenc;
      fParser.fDocEnc = cenc;
      acc = senc;
      SBUtils.__Global.FreeAndNil(ref acc);
      senc = (TElXMLStringCodec) acc;
      if (cenc != null) {
        fParser.sPos = clpos;
        fParser.NextChar();
      }

      if (localParser) {
        acc = fParser;
        SBUtils.__Global.FreeAndNil(ref acc);
        fParser = (TElXMLParser) acc;
      }

    }

  }
}

/// <summary>
/// The document is its own owner. It starts at version "1.0" with no standalone value and BOM
/// writing on, and has no codec or parser until a load or save creates them.
/// </summary>
public TElXMLDOMDocument()
 : base(null)
{
  fOwnerDocument = this;
  FOriginalEncoding = SBXMLDefs.__Global.EmptyXMLString;
  FXMLVersion = "1.0";
  FStandAlone = -1;
  fFirstChild = null;
  fLastChild = null;
  fChildNodes = null;
  FXmlNS = new TElXMLDOMAttr(this);
  FXmlNS.fPrefix = "xmlns";
  FXmlNS.fNodeName = "xml";
  FXmlNS.NodeValue = "http://www.w3.org/XML/1998/namespace";
  fEnc = null;
  fParser = null;
  FDefaultNSMap = null;
  fImplementation = null;
  FWriteBOM = true;
}


/// <summary>
/// Frees the cached child list, codec, parser, namespace map and xml namespace attribute before the
/// base teardown.
/// </summary>
public override void Destroy()
{
  object acc;
  if (fChildNodes != null) {
    acc = fChildNodes;
    SBUtils.__Global.FreeAndNil(ref acc);
    fChildNodes = (TElXMLDOMNodeList) acc;
  }

  acc = fEnc;
  SBUtils.__Global.FreeAndNil(ref acc);
  fEnc = (TElXMLCodec) acc;
  acc = fParser;
  SBUtils.__Global.FreeAndNil(ref acc);
  fParser = (TElXMLParser) acc;
  acc = FDefaultNSMap;
  SBUtils.__Global.FreeAndNil(ref acc);
  FDefaultNSMap = (TElXMLNamespaceMap) acc;
  acc = FXmlNS;
  SBUtils.__Global.FreeAndNil(ref acc);
  FXmlNS = (TElXMLDOMAttr) acc;
  SBUtils.__Global.ReleaseString(ref FOriginalEncoding);
  SBUtils.__Global.ReleaseString(ref FXMLVersion);
  base.Destroy();
}


public void LoadFromStream(Stream aStream)
{
  TElXMLDOMDocument This = this;
  This.LoadFromStream(aStream, "", true);
}


/// <summary>
/// The previous codec and parser are freed, and children are removed from the last one back until
/// none remain. Input goes through a UTF-8 codec, and the parser gets DefaultEncoding, or "utf-8"
/// when that is empty. Everything is parsed in mode 7, and afterwards the codec and parser are
/// freed and set to null.
/// </summary>
public void LoadFromStream(Stream aStream, String DefaultEncoding, bool NormalizeNEL =  true)
{
  TElXMLDOMDocument This = this;
  object acc;
  acc = fEnc;
  SBUtils.__Global.FreeAndNil(ref acc);
  fEnc = (TElXMLCodec) acc;
  acc = fParser;
  SBUtils.__Global.FreeAndNil(ref acc);
  fParser = (TElXMLParser) acc;
  while (fLastChild != null) {
    RemoveChild(fLastChild);
  }


  fEnc = new TElXMLUTF8Codec();
  fEnc.Stream = aStream;
  if (((DefaultEncoding != null) ? DefaultEncoding.Length : 0) > 0) {
    fParser = new TElXMLParser(this, true, DefaultEncoding, NormalizeNEL);
  }
  else
  {
    fParser = new TElXMLParser(this, true, "utf-8", NormalizeNEL);
  }

  This.SafeParseFromStream(7, false);
  acc = fEnc;
  SBUtils.__Global.FreeAndNil(ref acc);
  fEnc = (TElXMLCodec) acc;
  acc = fParser;
  SBUtils.__Global.FreeAndNil(ref acc);
  fParser = (TElXMLParser) acc;
}


public void LoadFromStream(Stream aStream, bool OwnStream, short DataToLoad)
{
  TElXMLDOMDocument This = this;
  This.LoadFromStream(aStream, OwnStream, DataToLoad, "", true);
}


/// <summary>
/// Unlike the overload above, the codec and parser stay alive after parsing. With OwnStream true,
/// the stream goes to the codec's constructor instead of being set through Stream.
/// </summary>
public void LoadFromStream(Stream aStream, bool OwnStream, short DataToLoad, String DefaultEncoding, bool NormalizeNEL =  true)
{
  TElXMLDOMDocument This = this;
  object acc;
  acc = fEnc;
  SBUtils.__Global.FreeAndNil(ref acc);
  fEnc = (TElXMLCodec) acc;
  acc = fParser;
  SBUtils.__Global.FreeAndNil(ref acc);
  fParser = (TElXMLParser) acc;
  while (fLastChild != null) {
    RemoveChild(fLastChild);
  }


  if (OwnStream) {
    fEnc = new TElXMLUTF8Codec(aStream);
  }
  else
   {
    fEnc = new TElXMLUTF8Codec();
    fEnc.Stream = aStream;
  }

  if (((DefaultEncoding != null) ? DefaultEncoding.Length : 0) > 0) {
    fParser = new TElXMLParser(this, true, DefaultEncoding, NormalizeNEL);
  }
  else
  {
    fParser = new TElXMLParser(this, true, "utf-8", NormalizeNEL);
  }

  This.SafeParseFromStream(DataToLoad, false);
}


public void SaveToStream(Stream aStream)
{
  TElXMLDOMDocument This = this;
  This.SaveToStream(aStream, 0, "");
}


public void SaveToStream(Stream aStream, short aMethod)
{
  TElXMLDOMDocument This = this;
  This.SaveToStream(aStream, aMethod, "");
}


/// <summary>
/// When aEncoding is null, a new UTF-8 codec is created with WriteBOM taken from FWriteBOM;
/// otherwise the caller's codec is used as given.
/// </summary>
public void SaveToStream(Stream aStream, short aMethod, TElXMLCodec aEncoding)
{
  TElXMLDOMDocument This = this;
  if (fParser == null) {
    fParser = new TElXMLParser(this, false, "", true);
  }

  if (aEncoding == null) {
    fParser.fOEnc = new TElXMLUTF8Codec();
    fParser.fOEnc.WriteBOM = FWriteBOM;
  }
  else
   {
    fParser.fOEnc = aEncoding;
  }

  fParser.fOEnc.Stream = aStream;
  {
    try {
      This.SafeSaveToStream(aMethod);
    }
    finally {
      // Only a codec created here is freed; a caller's codec is flushed and detached, so the
      // caller keeps it.
      if (aEncoding == null) {
        object acc = fParser.fOEnc;
        SBUtils.__Global.FreeAndNil(ref acc);
        fParser.fOEnc = (TElXMLCodec) acc;
      }
      else
      {
        aEncoding.Flush();
        fParser.fOEnc = null;
      }

    }

  }
}


/// <summary>
/// A non-empty charset is resolved through the codec registry's GetCodec, otherwise UTF-8 is used.
/// FWriteBOM is applied either way, and the codec is freed afterwards.
/// </summary>
public void SaveToStream(Stream aStream, short aMethod, String aCharset)
{
  TElXMLDOMDocument This = this;
  object acc;
  if (fParser == null) {
    fParser = new TElXMLParser(this, false, "", true);
  }

  if (((aCharset != null) ? aCharset.Length : 0) > 0) {
    fParser.fOEnc = TElXMLCodec.MetaClass.Instance.GetCodec(aCharset);
  }
  else
   {
    fParser.fOEnc = new TElXMLUTF8Codec();
  }

  fParser.fOEnc.WriteBOM = FWriteBOM;
  fParser.fOEnc.Stream = aStream;
  {
    try {
      This.SafeSaveToStream(aMethod);
    }
    finally {
      acc = fParser.fOEnc;
      SBUtils.__Global.FreeAndNil(ref acc);
      fParser.fOEnc = (TElXMLCodec) acc;
    }

  }
}


public void LoadFromFile(String aFileName)
{
  TElXMLDOMDocument This = this;
  This.LoadFromFile(aFileName, "", true);
}


public void LoadFromFile(String aFileName, String DefaultEncoding, bool NormalizeNEL =  true)
{
  TElXMLDOMDocument This = this;
  // The file is opened read-only and freed in the finally once loading ends or fails.
  Stream aStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read);
  {
    object acc;
    try {
      This.LoadFromStream(aStream, DefaultEncoding, NormalizeNEL);
    }
    finally {
      acc = aStream;
      SBUtils.__Global.FreeAndNil(ref acc);
      aStream = (Stream) acc;
    }

  }
}


public void LoadFromFile(String aFileName, short DataToLoad)
{
  TElXMLDOMDocument This = this;
  This.LoadFromFile(aFileName, DataToLoad, "", true);
}


public void LoadFromFile(String aFileName, short DataToLoad, String DefaultEncoding, bool NormalizeNEL =  true)
{
  TElXMLDOMDocument This = this;
  Stream aStream;
  // This stream is not freed here; it is passed with OwnStream true, so it goes to the codec's
  // constructor.
  aStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read);
  This.LoadFromStream(aStream, true, DataToLoad, DefaultEncoding, NormalizeNEL);
}


public void SaveToFile(String aFileName)
{
  TElXMLDOMDocument This = this;
  This.SaveToFile(aFileName, 0, "");
}


public void SaveToFile(String aFileName, short aMethod)
{
  TElXMLDOMDocument This = this;
  This.SaveToFile(aFileName, aMethod, "");
}


public void SaveToFile(String aFileName, short aMethod, TElXMLCodec aEncoding)
{
  TElXMLDOMDocument This = this;
  // FileMode.Create truncates an existing file before writing.
  Stream aStream = new FileStream(aFileName, FileMode.Create, FileAccess.ReadWrite);
  {
    object acc;
    try {
      This.SaveToStream(aStream, aMethod, aEncoding);
    }
    finally {
      acc = aStream;
      SBUtils.__Global.FreeAndNil(ref acc);
      aStream = (Stream) acc;
    }

  }
}


public void SaveToFile(String aFileName, short aMethod, String aCharset)
{
  TElXMLDOMDocument This = this;
  Stream aStream = new FileStream(aFileName, FileMode.Create, FileAccess.ReadWrite);
  {
    object acc;
    try {
      This.SaveToStream(aStream, aMethod, aCharset);
    }
    finally {
      acc = aStream;
      SBUtils.__Global.FreeAndNil(ref acc);
      aStream = (Stream) acc;
    }

  }
}

public TElXMLDOMDocumentType DocumentType
{
  get
{
  TElXMLDOMDocument This = this;
  return This.GetDocumentType();
}
}


public TElXMLDOMImplementation Impl
{
  get
{
  return fImplementation;
}
}


public TElXMLDOMElement DocumentElement
{
  get
{
  TElXMLDOMDocument This = this;
  return This.GetDocumentElement();
}
}


public TElXMLDOMAttr XmlNS
{
  get
{
  return FXmlNS;
}
}


/// <summary>
/// Asks every top-level child to parse itself again with the reload flag set, in mode 7.
/// </summary>
public void ReloadAll()
{
  TElXMLDOMDocument This = this;
  {
    TElXMLDOMNode _child;
    for (_child = This.FirstChild; _child != null; _child = _child.NextSibling) {
      _child.ParseFromStream(7, true);
    }

  }
}


/// <summary>
/// Returns the empty XML string when there is no document type; otherwise the document type does
/// the lookup.
/// </summary>
public String LookupEntityByRef(String aRef)
{
  TElXMLDOMDocument This = this;
  TElXMLDOMDocumentType dt;
  string Result = SBXMLDefs.__Global.EmptyXMLString;
  dt = This.DocumentType;
  if (dt != null) {
    Result = dt.LookupEntityByRef(aRef);
  }

  return Result;
}


/// <summary>
/// Splits the qualified name into prefix and local name and throws when the local name comes out
/// empty.
/// </summary>
public virtual TElXMLDOMElement CreateElement(String TagName)
{
  TElXMLDOMElement Element;
  Element = new TElXMLDOMElement(this);
  Element.fPrefix = __Global.XMLGetPrefix(TagName);
  Element.fNodeName = __Global.XMLGetLocalName(TagName);
  {
    string name = Element.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725044, "CreateElement w/ empty tag name");
    }

  }

  return Element;
}

public TElXMLDOMDocumentFragment CreateDocumentFragment()
{
  TElXMLDOMDocumentFragment Result = new TElXMLDOMDocumentFragment(this);
  return Result;
}


public TElXMLDOMText CreateTextNode(String Data)
{
  TElXMLDOMText Result;
  Result = new TElXMLDOMText(this);
  Result.fNodeValue = Data;
  return Result;
}


/// <summary>
/// CRLF is replaced before lone CR, so "a\r\nb\rc" becomes "a\nb\nc"; the reverse order would turn
/// each CRLF into two line feeds.
/// </summary>
public TElXMLDOMText CreateTextNode(String Data, bool NormalizeNEL)
{
  TElXMLDOMText Result;
  Result = new TElXMLDOMText(this);
  if (NormalizeNEL) {
    Result.fNodeValue = SBStrUtils.__Global.StringReplace(SBStrUtils.__Global.StringReplace(Data, "\r\n", "\n"), "\r", "\n");
  }
  else
   {
    Result.fNodeValue = Data;
  }

  return Result;
}


public TElXMLDOMComment CreateComment(String Data)
{
  TElXMLDOMComment Result;
  Result = new TElXMLDOMComment(this);
  Result.fNodeValue = Data;
  return Result;
}


/// <summary>
/// Same line-ending normalization as CreateTextNode.
/// </summary>
public TElXMLDOMComment CreateComment(String Data, bool NormalizeNEL)
{
  TElXMLDOMComment Result;
  Result = new TElXMLDOMComment(this);
  if (NormalizeNEL) {
    Result.fNodeValue = SBStrUtils.__Global.StringReplace(SBStrUtils.__Global.StringReplace(Data, "\r\n", "\n"), "\r", "\n");
  }
  else
   {
    Result.fNodeValue = Data;
  }

  return Result;
}


public virtual TElXMLDOMAttr CreateAttribute(String Name)
{
  TElXMLDOMAttr Result;
  Result = new TElXMLDOMAttr(this);
  Result.fPrefix = __Global.XMLGetPrefix(Name);
  Result.fNodeName = __Global.XMLGetLocalName(Name);
  {
    string name = Result.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725045, "CreateAttributeNS w/ empty name");
    }

  }

  return Result;
}


/// <summary>
/// The overload without Deep passes false in the position the other overload fills with Deep; the
/// filtering itself is done by TElXMLDOMNodeList.
/// </summary>
public TElXMLDOMNodeList GetElementsByTagName(String TagName)
{
  TElXMLDOMNodeList Result;
  Result = new TElXMLDOMNodeList(this, TagName, false, false, false);
  return Result;
}


public TElXMLDOMNodeList GetElementsByTagName(String TagName, bool Deep)
{
  TElXMLDOMNodeList Result;
  Result = new TElXMLDOMNodeList(this, TagName, false, Deep, false);
  return Result;
}


/// <summary>
/// Copies aNode through CloneNode, passing this document as the target.
/// </summary>
public TElXMLDOMNode ImportNode(TElXMLDOMNode aNode, bool Deep)
{
  TElXMLDOMNode Result = aNode.CloneNode(Deep, this);
  return Result;
}


/// <summary>
/// Same checks as CreateElement, and also stores aNSURI as given.
/// </summary>
public virtual TElXMLDOMElement CreateElementNS(String aNSURI, String aName)
{
  TElXMLDOMElement Element;
  Element = new TElXMLDOMElement(this);
  Element.fNamespaceURI = aNSURI;
  Element.fPrefix = __Global.XMLGetPrefix(aName);
  Element.fNodeName = __Global.XMLGetLocalName(aName);
  {
    string name = Element.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725044, "CreateElementNS w/ empty tag name");
    }

  }

  return Element;
}


public virtual TElXMLDOMAttr CreateAttributeNS(String aNSURi, String aName)
{
  TElXMLDOMAttr Result;
  Result = new TElXMLDOMAttr(this);
  Result.fNamespaceURI = aNSURi;
  Result.fPrefix = __Global.XMLGetPrefix(aName);
  Result.fNodeName = __Global.XMLGetLocalName(aName);
  {
    string name = Result.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725045, "CreateAttributeNS w/ empty name");
    }

  }

  return Result;
}


public TElXMLDOMNodeList GetElementsByTagNameNS(String aNSURi, String aName)
{
  TElXMLDOMNodeList Result;
  Result = new TElXMLDOMNodeList(this, aNSURi, aName, false, false, false);
  return Result;
}


public TElXMLDOMNodeList GetElementsByTagNameNS(String aNSURi, String aName, bool Deep)
{
  TElXMLDOMNodeList Result;
  Result = new TElXMLDOMNodeList(this, aNSURi, aName, false, Deep, false);
  return Result;
}


/// <summary>
/// Returns null when there is no root element; otherwise searches below the document element.
/// </summary>
public TElXMLDOMElement GetElementByID(String aElementID)
{
  TElXMLDOMDocument This = this;
  ElementIDSearch al;
  {
    al = new ElementIDSearch();
    al.aElementID = aElementID;
    TElXMLDOMElement Result;
    if (This.DocumentElement != null) {
      Result = TElXMLDOMDocument_GetElementByID_GetElementByIDs(ref al, This.DocumentElement) as TElXMLDOMElement;
    }
    else {
      Result = null;
    }

    return Result;
  }
}


/// <summary>
/// The entity name must be non-empty or EXMLDOMSyntax is thrown.
/// </summary>
public TElXMLDOMEntity CreateEntity(String Data)
{
  TElXMLDOMEntity Result;
  Result = new TElXMLDOMEntity(this);
  Result.fNodeName = Data;
  {
    string name = Result.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725045, "CreateEntity w/ empty name");
    }

  }

  return Result;
}


public virtual TElXMLDOMCDATASection CreateCDATASection(String Data)
{
  TElXMLDOMCDATASection Result;
  Result = new TElXMLDOMCDATASection(this);
  Result.fNodeValue = Data;
  return Result;
}


/// <summary>
/// Only the target is checked; empty data is allowed.
/// </summary>
public virtual TElXMLDOMProcessingInstruction CreateProcessingInstruction(String Target, String Data)
{
  TElXMLDOMProcessingInstruction Result;
  Result = new TElXMLDOMProcessingInstruction(this);
  Result.fNodeName = Target;
  Result.fNodeValue = Data;
  {
    string name = Result.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725045, "CreateProcessingInstruction w/ empty target");
    }

  }

  return Result;
}


public virtual TElXMLDOMEntityReference CreateEntityReference(String Name)
{
  TElXMLDOMEntityReference Result;
  Result = new TElXMLDOMEntityReference(this);
  Result.fNodeName = Name;
  {
    string name = Result.fNodeName;
    int nameLen;
    if (name != null) {
      nameLen = name.Length;
    }
    else {
      nameLen = 0;
    }

    if (nameLen == 0) {
      throw new EXMLDOMSyntax(725045, "CreateEntityReference w/ empty name");
    }

  }

  return Result;
}


/// <summary>
/// Copies version, original encoding, standalone, BOM flag and the implementation reference, then
/// deep-clones each top-level child into the new document. Codec, parser and namespace map are not
/// carried over.
/// </summary>
public TElXMLDOMDocument Clone()
{
  TElXMLDOMDocument This = this;
  TElXMLDOMNode node;
  TElXMLDOMDocument Result = new TElXMLDOMDocument();
  Result.fImplementation = fImplementation;
  Result.FXMLVersion = FXMLVersion;
  Result.FOriginalEncoding = FOriginalEncoding;
  Result.FStandAlone = FStandAlone;
  Result.FWriteBOM = FWriteBOM;
  for (node = This.FirstChild; node != null; node = node.NextSibling) {
    Result.AppendChild(node.CloneNode(true, Result));
  }

  return Result;
}

public string InnerXML
{
  get
 {
  TElXMLDOMDocument This = this;
  return This.GetInnerXML();
}
  set
 {
  TElXMLDOMDocument This = this;
  This.SetInnerXML(value);
}
}


public string OriginalEncoding
{
  get
{
  return FOriginalEncoding;
}
}


/// <summary>
/// Setting an empty version triggers the encoding-based rule in InternalSaveToStream on save.
/// </summary>
public string Version
{
  get
 {
  return FXMLVersion;
}
  set
 {
  FXMLVersion = value;
}
}


public bool WriteBOM
{
  get
 {
  return FWriteBOM;
}
  set
 {
  FWriteBOM = value;
}
}


/// <summary>
/// Singleton factory that reports this type and creates a new, empty document.
/// </summary>
public class MetaClass
{
  public static readonly TElXMLDOMDocument.MetaClass Instance;
  protected MetaClass()
  {
  }

  static MetaClass()
  {
    Instance = new TElXMLDOMDocument.MetaClass();
  }

  public virtual Type ActualType()
  {
    return typeof(TElXMLDOMDocument);
  }

  public virtual Object @new()
  {
    return new TElXMLDOMDocument();
  }
}


public virtual TElXMLDOMDocument.MetaClass GetMetaClass()
{
  return TElXMLDOMDocument.MetaClass.Instance;
}


/// <summary>
/// Resets version, encoding and standalone, then looks for "&lt;?xml". When "&lt;?xml" is followed
/// by a non-blank, as in "&lt;?xml-stylesheet", the parser is moved back to the saved LastPos and
/// NextChar reloads that character, so content parsing sees the text from its start.
/// </summary>
public void ParseStartUp()
{
  TElXMLDOMDocument This = this;
  FXMLVersion = "";
  FOriginalEncoding = "";
  FStandAlone = -1;
  {
    char q;
    long lp = Parser().LastPos;
    if (Parser().CheckFor("<?xml", false)) {
      if (!__Global.isXMLblank(Parser().Last)) {
        Parser().sPos = lp;
        Parser().NextChar();
        return;
      }


      Parser().SkipBlank();
      // version is required; encoding and standalone are optional and are only recognized in that
      // order.
      Parser().ExpectString("version");
      Parser().SkipBlank();
      if (!Parser().CheckFor("=", false)) {
        Parser().RaiseExc("ParseStartUp: \"=\" expected");
      }


      Parser().SkipBlank();
      q = Parser().Last;
      if ((q == '\'') || (q == '"')) {
        Parser().NextChar();
        FXMLVersion = Parser().GetWhile(65536);
        Parser().ExpectString(new string(q, 1));
      }
      else {
        Parser().RaiseExc("ParseStartUp: quote expected");
      }


      Parser().SkipBlank();
      if (Parser().CheckFor("encoding", false)) {
        Parser().SkipBlank();
        if (!Parser().CheckFor("=", false)) {
          Parser().RaiseExc("ParseStartUp: \"=\" expected");
        }


        Parser().SkipBlank();
        q = Parser().Last;
        if ((q == '\'') || (q == '"')) {
          Parser().NextChar();
          // The encoding name must start with a letter.
          if (!__Global.isletter(Parser().Last)) {
            Parser().RaiseExc("ParseStartUp: expected letter (A-Z,a-z)");
          }


          FOriginalEncoding = Parser().GetWhile(32768);
          Parser().ExpectString(new string(q, 1));
          // When the declared encoding differs from the current codec's name, a codec is looked
          // up, and an unknown name raises. A Unicode codec declared while reading with an 8-bit
          // or UTF-8 codec is discarded, and reading goes on with the current codec. Otherwise the
          // current codec migrates its state to the new one and is freed, and the new codec
          // becomes both fEnc and the parser's document codec.
          if (SBStrUtils.__Global.StringToLowerInvariant(This.fEnc.Name) != SBStrUtils.__Global.StringToLowerInvariant(FOriginalEncoding)) {
            TElXMLCodec newenc = TElXMLCodec.MetaClass.Instance.GetCodec(FOriginalEncoding);
            if (newenc == null) {
              Parser().RaiseExc("ParseStartUp: invalid encoding name");
            }


            object acc;
            if ((newenc is TElXMLUnicodeCodec) && ((This.fEnc is TElXML8BitCodec) || (This.fEnc is TElXMLUTF8Codec))) {
              acc = newenc;
              SBUtils.__Global.FreeAndNil(ref acc);
              newenc = (TElXMLCodec) acc;
            }
            else {
              fEnc.MigrateTo(newenc);
              acc = fEnc;
              SBUtils.__Global.FreeAndNil(ref acc);
              fEnc = (TElXMLCodec) acc;
              fEnc = newenc;
              Parser().fDocEnc = newenc;
            }
          }
        }
        else {
          Parser().RaiseExc("ParseStartUp: quote expected");
        }
      }


      Parser().SkipBlank();
      if (Parser().CheckFor("standalone", false)) {
        Parser().SkipBlank();
        if (!Parser().CheckFor("=", false)) {
          Parser().RaiseExc("ParseStartUp: \"=\" expected");
        }


        Parser().SkipBlank();
        q = Parser().Last;
        if ((q == '\'') || (q == '"')) {
          Parser().NextChar();
          // The closing quote is matched together with the value, so "yes" or "no" must end with
          // the same quote that opened it.
          if (Parser().CheckFor("yes" + new string(q, 1), false)) {
            FStandAlone = 1;
          }
          else if (Parser().CheckFor("no" + new string(q, 1), false)) {
            FStandAlone = 0;
          }
          else {
            Parser().RaiseExc(new string(q, 1) + "yes" + new string(q, 1) + " or " + new string(q, 1) + "no" + new string(q, 1) + " expected");
          }
        }


        Parser().SkipBlank();
      }


      Parser().ExpectString("?>");
    }
  }
}


/// <summary>
/// Any value of 0 or less, including -1, yields "no"; InternalSaveToStream only calls this when the
/// value is not -1.
/// </summary>
public string GetStandAloneValue()
{
  string Result;
  if (FStandAlone <= 0) {
    Result = "no";
  }
  else
   {
    Result = "yes";
  }

  return Result;
}


/// <summary>
/// Depth-first search in document order. Each element child is tested before its own descendants,
/// and the first match is returned at once. The attribute values under Id, id and ID are compared
/// to the target with ordinal string equality.
/// </summary>
private static TElXMLDOMNode TElXMLDOMDocument_GetElementByID_GetElementByIDs(ref TElXMLDOMDocument.ElementIDSearch al, TElXMLDOMNode Element)
{
  TElXMLDOMNode Result = null;
  TElXMLDOMNode child;
  TElXMLDOMElement tmpEl;
  for (child = Element.FirstChild; child != null; child = child.NextSibling) {
    if (child.NodeType == 1) {
      tmpEl = child as TElXMLDOMElement;
      if ((tmpEl["Id"] == al.aElementID) || (tmpEl["id"] == al.aElementID) || (tmpEl["ID"] == al.aElementID)) {
        Result = child;
        return Result;
      }
      else
      {
        Result = TElXMLDOMDocument_GetElementByID_GetElementByIDs(ref al, child);
        if (Result != null) {
          return Result;
        }
      }
    }
  }

  return Result;
}


/// <summary>
/// Carries the searched ID through the recursive search by reference.
/// </summary>
private struct ElementIDSearch
{
  public string aElementID;
}

}
}
