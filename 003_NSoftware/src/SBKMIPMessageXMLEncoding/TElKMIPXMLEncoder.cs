/*
 * Converts a tree of KMIP nodes to an XML document and back, by recursive walks over nodes and DOM
 * elements. Encode builds one element per node with InternalEncode, then saves the document to a
 * stream. Decode loads the document and rebuilds the node tree with InternalDecode, which hands
 * Attribute structures to DecodeAttribute. The five boolean fields are read on every call and set
 * the element naming and how enumerations, masks and structure types are written or parsed. The
 * byte-array overloads wrap the stream overloads through a memory stream.
 */
using System;
using System.IO;
using SBUtils;
using SBKMIPEncodingCommon;
using SBStrUtils;
using SBXMLCore;
using SBXMLUtils;

namespace SBKMIPMessageXMLEncoding
{
    /// <summary>
    /// Each instance keeps its own flag settings, so one encoder can be set up once and reused for
    /// any number of Encode and Decode calls.
    /// </summary>
    public class TElKMIPXMLEncoder : SBKMIPMessageEncoding.TElKMIPEncoder
    {
        /// <summary>
        /// Passed to GetEnumValue for every enumeration decoded, both plain ones and attribute
        /// values.
        /// </summary>
        protected internal bool FEnumerationLiberalMode;
        /// <summary>
        /// When set, every element is named TTLV and carries the tag as tag and name attributes,
        /// instead of being named after the tag.
        /// </summary>
        protected internal bool FUseTTLVTag;
        /// <summary>
        /// When set, enumerations are written as text from GetEnumAsText instead of as a
        /// 0x-prefixed hex number.
        /// </summary>
        protected internal bool FEnumsAsText;
        /// <summary>
        /// When set, mask integers are written as space-separated text from GetMaskAsText instead
        /// of as hex.
        /// </summary>
        protected internal bool FMasksAsText;
        /// <summary>
        /// When clear, structure elements get no type attribute; other node types always get one.
        /// </summary>
        protected internal bool FShowStructure;

        protected internal override string GetContentType()
        {
            string Result = "application/xml";
            return Result;
        }

        /// <summary>
        /// Builds the element for one node and, for a structure, for its whole subtree, so the
        /// returned element holds the full encoding of AMessageNode.
        /// </summary>
        protected internal TElXMLDOMElement InternalEncode(TElKMIPNode AMessageNode, TElXMLDOMDocument ADocument)
        {
            int i = 0;
            TElXMLDOMElement XMLNode = default(TElXMLDOMElement);

            TElXMLDOMElement Result = default(TElXMLDOMElement);

            if (FUseTTLVTag)
            {
                Result = ADocument.CreateElement("TTLV");
                // The tag bytes become hex text after 0x, and the name attribute holds the
                // camel-cased tag name for readers.
                Result["tag"] = "0x" + SBUtils.__Global.BinaryToString(AMessageNode.TagName);
                Result["name"] = SBKMIPEncodingCommon.__Global.CamelCase(SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName));
            }
            else
            {
                Result = ADocument.CreateElement(SBKMIPEncodingCommon.__Global.CamelCase(SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName)));
            }
            
            // Skips the type attribute only for a structure with FShowStructure off.
            if (!((AMessageNode.TagType == (int)TSBKMIPTypes.ktStructure) && !FShowStructure))
            {
                Result["type"] = SBKMIPEncodingCommon.__Global.TagTypeName(AMessageNode.TagType);
            }
            
            switch (AMessageNode.TagType)
            {
                case (int)TSBKMIPTypes.ktStructure:
                    // Children are encoded depth-first and appended in index order, so the XML
                    // keeps the node order of the tree.
                    for (i = 0; i <= (AMessageNode.ChildNodesCount - 1); i++)
                    {
                        XMLNode = InternalEncode(AMessageNode[i], ADocument);
                        Result.AppendChild(XMLNode);
                    }
                    break;
                case (int)TSBKMIPTypes.ktInteger:
                    // Masks and enumerations are both printed from the four bytes of the value as
                    // an unsigned 32-bit number, so a negative ValueAsInteger is written as its
                    // 32-bit two's complement pattern.
                    if (AMessageNode.IsMask)
                    {
                        if (FMasksAsText)
                        {
                            Result["value"] = SBKMIPEncodingCommon.__Global.GetMaskAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger, (String)(" "));
                        }
                        else
                        {
                            Result["value"] = "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes32((UInt32)AMessageNode.ValueAsInteger));
                        }
                    }
                    else
                    {
                        Result["value"] = AMessageNode.ValueAsString;
                    }
                    break;
                case (int)TSBKMIPTypes.ktLongInteger:
                case (int)TSBKMIPTypes.ktTextString:
                case (int)TSBKMIPTypes.ktInterval:
                    Result["value"] = AMessageNode.ValueAsString;
                    break;
                // Big integers and byte strings are both written as the hex text of their raw
                // bytes, with no 0x prefix.
                case (int)TSBKMIPTypes.ktBigInteger:
                case (int)TSBKMIPTypes.ktByteString:
                    Result["value"] = SBUtils.__Global.BinaryToString(AMessageNode.ValueAsByteArray);
                    break;
                case (int)TSBKMIPTypes.ktEnumeration:
                    if (FEnumsAsText)
                    {
                        Result["value"] = SBKMIPEncodingCommon.__Global.GetEnumAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger);
                    }
                    else
                    {
                        Result["value"] = "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes32((UInt32)AMessageNode.ValueAsInteger));
                    }
                    break;
                // Only the lowercase words true and false are written, which is what
                // InternalDecode compares against.
                case (int)TSBKMIPTypes.ktBoolean:
                    if (AMessageNode.ValueAsBoolean)
                    {
                        Result["value"] = "true";
                    }
                    else
                    {
                        Result["value"] = "false";
                    }
                    break;
                case (int)TSBKMIPTypes.ktDateTime:
                    Result["value"] = SBXMLUtils.__Global.DateTimeToXMLString(AMessageNode.ValueAsDateTime, TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Finds the tag bytes for an element. For a TTLV element the tag attribute wins over the
        /// name attribute, and an element with neither is rejected. Any other element is looked up
        /// by its element name.
        /// </summary>
        protected internal byte[] GetNodeTagName(TElXMLDOMElement AXMLNode)
        {
            int i = 0;
            string id = null;

            byte[] Result = default(byte[]);

            if (AXMLNode.NodeName == "TTLV")
            {
                if (AXMLNode["tag"] != "")
                {
                    id = AXMLNode["tag"];
                    // The tag attribute must start with 0x; text without that prefix, or with it
                    // later in the string, is an error.
                    if (SBStrUtils.__Global.StringIndexOf(id, "0x") == 0)
                    {
                        id = SBStrUtils.__Global.StringRemove(id, 0, 2);
                    }
                    else
                    {
                        throw new SBKMIPConstants.EElKMIPError("Invalid XML Message");
                    }
                    i = 0;
                    // The first call runs with an empty buffer and leaves a length in i; the
                    // buffer is sized to it, the call is repeated to fill it, and the result is
                    // cut to the length that second call reports.
                    SBUtils.__Global.StringToBinary(id, ref Result, ref i);

                    SBUtils.__Global.SetLength(ref Result, i);
                    SBUtils.__Global.StringToBinary(id, ref Result, ref i);
                    SBUtils.__Global.SetLength(ref Result, i);
                }
                else if (AXMLNode["name"] != "")
                {
                    Result = SBKMIPEncodingCommon.__Global.TagValueByName(AXMLNode["name"], true);
                }
                else
                {
                    throw new SBKMIPConstants.EElKMIPError("Invalid XML Message");
                }
            }
            else
            {
                Result = SBKMIPEncodingCommon.__Global.TagValueByName(AXMLNode.NodeName, true);
            }

            return Result;
        }

        /// <summary>
        /// Decodes an Attribute structure, whose value element can only be read once the attribute
        /// name is known. The loop adds a child node for each element child and records the value
        /// element's position. The value itself is decoded after the loop, using the tag looked up
        /// from the name as the table for enum or mask text.
        /// </summary>
        protected internal void DecodeAttribute(TElXMLDOMElement AParentXMLNode, TElKMIPNode AParentNode)
        {
            int j = 0;
            int NameIndex = -1;
            int ValueIndex = 0;
            int AttributeNodeIndex = 0;

            byte[] Values;

            ValueIndex = -1;
            AttributeNodeIndex = -1;
            Values = SBUtils.__Global.EmptyArray();
            for (j = 0; j <= (AParentXMLNode.ChildNodes.Length - 1); j++)
            {
                if (AParentXMLNode.ChildNodes[j] is TElXMLDOMElement)
                {
                    // A child node is added for every element child, even one that matches none of
                    // the three tags; such a node gets its tag name but no type.
                    NameIndex = AParentNode.AddChildNode(null);
                    AParentNode[NameIndex].TagName = GetNodeTagName(((AParentXMLNode.ChildNodes[j] as TElXMLDOMElement)));
                    if (SBUtils.__Global.CompareContent(AParentNode[NameIndex].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
                    {
                        AParentNode[NameIndex].TagType = (int)TSBKMIPTypes.ktTextString;
                        AParentNode[NameIndex].ValueAsString = ((AParentXMLNode.ChildNodes[j] as TElXMLDOMElement))["value"];
                        try
                        {
                            // The name text is looked up as a tag name; when the lookup throws,
                            // Values stays empty and only mask and enumeration values are then
                            // rejected below.
                            Values = SBKMIPEncodingCommon.__Global.TagValueByName(AParentNode[NameIndex].ValueAsString, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (SBUtils.__Global.CompareContent(AParentNode[NameIndex].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX))
                    {
                        AParentNode[NameIndex].TagType = (int)TSBKMIPTypes.ktInteger;
                        // An index that is missing or not a number becomes 0.
                        AParentNode[NameIndex].ValueAsInteger = SBStrUtils.__Global.StrToIntDef(((AParentXMLNode.ChildNodes[j] as TElXMLDOMElement))["value"], 0);
                    }
                    else if (SBUtils.__Global.CompareContent(AParentNode[NameIndex].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE))
                    {
                        AParentNode[NameIndex].TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(((AParentXMLNode.ChildNodes[j] as TElXMLDOMElement))["type"]);
                        // Only the position is kept here; if several value children appear, the
                        // last one is the one decoded.
                        ValueIndex = j;
                        AttributeNodeIndex = NameIndex;
                    }
                }
            }
            
            // A mask or enumeration value cannot be parsed without a table, so an attribute whose
            // name gave no tag is rejected before any value is read.
            if (((Values != null) ? Values.Length : 0) == 0 && (AParentNode[AttributeNodeIndex].IsMask || AParentNode[AttributeNodeIndex].TagType == (int)TSBKMIPTypes.ktEnumeration))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid XML Message");
            }

            if (ValueIndex >= 0)
            {
                // The value node takes the tag looked up from the attribute name as its enum
                // table, not its own tag.
                AParentNode[AttributeNodeIndex].EnumTagName = Values;
                if (AParentNode[AttributeNodeIndex].IsMask)
                {
                    AParentNode[AttributeNodeIndex].ValueAsInteger = SBKMIPEncodingCommon.__Global.GetMaskValue(Values, ((AParentXMLNode.ChildNodes[ValueIndex] as TElXMLDOMElement))["value"], " ");
                }
                else if (AParentNode[AttributeNodeIndex].TagType == (int)TSBKMIPTypes.ktEnumeration)
                {
                    AParentNode[AttributeNodeIndex].ValueAsInteger = SBKMIPEncodingCommon.__Global.GetEnumValue(Values, ((AParentXMLNode.ChildNodes[ValueIndex] as TElXMLDOMElement))["value"], FEnumerationLiberalMode, true);
                }
                else
                {
                    // Values of other types go through the general decoder, which sets the node's
                    // tag name and type again from the value element itself.
                    InternalDecode(((AParentXMLNode.ChildNodes[ValueIndex] as TElXMLDOMElement)), AParentNode[AttributeNodeIndex]);
                }
            }

        }

        /// <summary>
        /// Fills ANode from one element, recursing through structures, so after a call ANode holds
        /// the whole subtree rooted at AXMLNode. The type is always read from the type attribute.
        /// </summary>
        protected internal void InternalDecode(TElXMLDOMElement AXMLNode, TElKMIPNode ANode)
        {
            int i = 0;
            int Index = 0;
            byte[] id = null;

            ANode.TagName = GetNodeTagName(AXMLNode);
            ANode.TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(AXMLNode["type"]);

            switch (ANode.TagType)
            {
                case (int)TSBKMIPTypes.ktStructure:
                    // Attribute structures take the special path, because the type of their value
                    // depends on their name sibling.
                    if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
                    {
                        DecodeAttribute(AXMLNode, ANode);
                    }
                    else
                    {
                        for (i = 0; i <= (AXMLNode.ChildNodes.Length - 1); i++)
                        {
                            if (AXMLNode.ChildNodes[i] is TElXMLDOMElement)
                            {
                                // A new child node is added for each element child, so text and
                                // other non-element nodes are skipped and add nothing.
                                InternalDecode((AXMLNode.ChildNodes[i] as TElXMLDOMElement), ANode[ANode.AddChildNode(null)]);
                            }
                        }
                    }
                    break;
                case (int)TSBKMIPTypes.ktInteger:
                    // For ordinary integers and enumerations the node's own tag is the table used
                    // to parse mask or enum text.
                    ANode.EnumTagName = ANode.TagName;
                    if (ANode.IsMask)
                    {
                        ANode.ValueAsInteger = SBKMIPEncodingCommon.__Global.GetMaskValue(ANode.EnumTagName, AXMLNode["value"], (String)(" "));
                    }
                    else
                    {
                        // Integer text that does not parse becomes 0 instead of failing.
                        ANode.ValueAsInteger = SBStrUtils.__Global.StrToIntDef(AXMLNode["value"], 0);
                    }
                    break;
                case (int)TSBKMIPTypes.ktLongInteger:
                case (int)TSBKMIPTypes.ktTextString:
                case (int)TSBKMIPTypes.ktInterval:
                    ANode.ValueAsString = AXMLNode["value"];
                    break;
                case (int)TSBKMIPTypes.ktBigInteger:
                case (int)TSBKMIPTypes.ktByteString:
                    Index = 0;
                    // Same two-call sizing as in GetNodeTagName: probe with an empty buffer for
                    // the length, size the buffer, fill it, trim to the reported length.
                    SBUtils.__Global.StringToBinary(AXMLNode["value"], ref id, ref Index);
                    SBUtils.__Global.SetLength(ref id, Index);
                    SBUtils.__Global.StringToBinary(AXMLNode["value"], ref id, ref Index);
                    SBUtils.__Global.SetLength(ref id, Index);
                    ANode.ValueAsByteArray = id;
                    break;
                case (int)TSBKMIPTypes.ktEnumeration:
                    ANode.EnumTagName = ANode.TagName;
                    ANode.ValueAsInteger = SBKMIPEncodingCommon.__Global.GetEnumValue(ANode.EnumTagName, AXMLNode["value"], FEnumerationLiberalMode, true);
                    break;
                case (int)TSBKMIPTypes.ktBoolean:
                    // Any value other than true, including a missing attribute, decodes as false.
                    if (SBStrUtils.__Global.StringEquals(AXMLNode["value"], "true"))
                    {
                        ANode.ValueAsBoolean = true;
                    }
                    else
                    {
                        ANode.ValueAsBoolean = false;
                    }
                    break;
                case (int)TSBKMIPTypes.ktDateTime:
                    ANode.ValueAsDateTime = SBXMLUtils.__Global.XMLStringToDateTime(AXMLNode["value"]);
                    break;
            }

        }

        /// <summary>
        /// Defaults write elements named after their tags, with numeric hex enums and masks and no
        /// structure types, and parse enumerations in liberal mode.
        /// </summary>
        public TElKMIPXMLEncoder()
            : base()
        {
            FUseTTLVTag = false;
            FEnumsAsText = false;
            FMasksAsText = false;
            FShowStructure = false;
            FEnumerationLiberalMode = true;
        }

        /// <summary>
        /// Writes the whole tree as one XML document into AMessage at its current position. The
        /// document is freed in the finally block, even if encoding or saving throws.
        /// </summary>
        public override void Encode(TElKMIPNode AMessageNode, System.IO.Stream AMessage)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", "Input Node:");
                SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", AMessageNode);
            }
            TElXMLDOMDocument obj = new TElXMLDOMDocument();
            try
            {
                TElXMLDOMElement e = InternalEncode(AMessageNode, obj);
                // The top element must be attached to the document before saving, or nothing from
                // the tree would be written.
                obj.AppendChild(e);
                obj.SaveToStream(AMessage);
            }
            finally
            {
                object __tempObj1 = obj;
                SBUtils.__Global.FreeAndNil(ref __tempObj1);
                obj = (TElXMLDOMDocument)__tempObj1;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", "Result:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Encode", AMessage);
            }
        }

        /// <summary>
        /// Encodes into a memory stream, sizes AMessage to the stream length, and copies the bytes
        /// back after rewinding, so AMessage ends with exactly the encoded document.
        /// </summary>
        public override void Encode(TElKMIPNode AMessageNode, ref byte[] AMessage)
        {
            System.IO.MemoryStream obj = new System.IO.MemoryStream(); ;
            try
            {
                Encode(AMessageNode, obj);
                SBUtils.__Global.SetLength(ref AMessage, (int)obj.Length);
                // Encode leaves the stream positioned after the written data, so it is rewound
                // before it is read.
                obj.Position = 0;
                obj.Read(AMessage, 0, (((AMessage != null) ? AMessage.Length : 0)));
            }
            finally
            {
                object __tempObj1 = obj;
                SBUtils.__Global.FreeAndNil(ref __tempObj1);
                obj = (System.IO.MemoryStream)__tempObj1;
            }
        }

        /// <summary>
        /// Reads from the start of AMessage whatever its current position, so the stream must
        /// support seeking. The root element is decoded into AMessageNode.
        /// </summary>
        public override void Decode(System.IO.Stream AMessage, TElKMIPNode AMessageNode)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && AMessage != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", "Input message:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", AMessage);
            }
            TElXMLDOMDocument obj = new TElXMLDOMDocument();
            try
            {
                // The dump above may have read the stream, and the caller may have moved it, so
                // loading always starts from offset 0.
                AMessage.Position = 0;
                obj.LoadFromStream(AMessage);
                InternalDecode(obj.DocumentElement, AMessageNode);
            }
            finally
            {
                object __tempObj1 = obj;
                SBUtils.__Global.FreeAndNil(ref __tempObj1);
                obj = (TElXMLDOMDocument)__tempObj1;
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", "Result Node:");
                SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageXMLEncoding", "TElKMIPXMLEncoder", "Decode", AMessageNode);
            }
        }

        /// <summary>
        /// A null array writes nothing, so an empty stream reaches the XML loader.
        /// </summary>
        public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
        {
            System.IO.MemoryStream obj = new System.IO.MemoryStream();
            try
            {
                obj.Write(AMessage, 0, (((AMessage != null) ? AMessage.Length : 0)));
                obj.Position = 0;
                Decode(obj, AMessageNode);
            }
            finally
            {
                object __tempObj1 = obj;
                SBUtils.__Global.FreeAndNil(ref __tempObj1);
                obj = (System.IO.MemoryStream)__tempObj1;
            }
        }

        /// <summary>
        /// Takes effect on the next Encode; decoding accepts both element styles whatever this is
        /// set to.
        /// </summary>
        public bool UseTTLVTag
        {
            get
            {
                return FUseTTLVTag;
            }
            set
            {
                FUseTTLVTag = value;
            }
        }

        /// <summary>
        /// Only affects encoding; decoding passes the text to GetEnumValue either way.
        /// </summary>
        public bool EnumsAsText
        {
            get
            {
                return FEnumsAsText;
            }
            set
            {
                FEnumsAsText = value;
            }
        }

        /// <summary>
        /// Only affects encoding; decoding passes the value text to GetMaskValue either way.
        /// </summary>
        public bool MasksAsText
        {
            get
            {
                return FMasksAsText;
            }
            set
            {
                FMasksAsText = value;
            }
        }

        /// <summary>
        /// Only affects encoding; decoding always reads the type attribute.
        /// </summary>
        public bool ShowStructure
        {
            get
            {
                return FShowStructure;
            }
            set
            {
                FShowStructure = value;
            }
        }

        /// <summary>
        /// Only affects decoding, where it is passed to every GetEnumValue call.
        /// </summary>
        public bool EnumerationLiberalMode
        {
            get
            {
                return FEnumerationLiberalMode;
            }
            set
            {
                FEnumerationLiberalMode = value;
            }
        }
    }
}
