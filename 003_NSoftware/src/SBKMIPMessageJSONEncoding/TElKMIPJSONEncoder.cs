/*
 * Converts KMIP message node trees to and from JSON text in which each node becomes an object with
 * 'tag', optional 'name' and 'type', and 'value' members. Encoding walks the tree recursively
 * through InternalEncode, choosing textual or hex forms for tags and values from the encoder's
 * flags. Decoding parses the JSON text and rebuilds the tree through InternalDecode, handing
 * Attribute structures to DecodeAttribute so their values can be read using the attribute name.
 * Values are always carried as JSON strings. The public Encode and Decode overloads wrap this with
 * stream or byte-array input and output and optional dumping.
 */
using System;
using SBKMIPMessageEncoding;
using SBKMIPEncodingCommon;

namespace SBKMIPMessageJSONEncoding {
	public partial class TElKMIPJSONEncoder : TElKMIPEncoder {

		// JSON-specific
		protected internal bool FEnumerationLiberalMode;

		/// <summary>
		/// When set, 'tag' holds the camel-case tag name. When clear, 'tag' holds '0x' plus the tag
		/// bytes and a separate 'name' member carries the camel-case name. GetNodeTagName accepts
		/// either form on decode.
		/// </summary>
		protected internal bool FTagsAsText;

		/// <summary>
		/// When set, enumeration values are written as text looked up by the node's EnumTagName;
		/// this takes precedence over FValuesAsHex for enumerations.
		/// </summary>
		protected internal bool FEnumsAsText;

		/// <summary>
		/// When set, mask integers are written as flag names joined by '|'. When clear, masks are
		/// always written in '0x' form, whatever FValuesAsHex says.
		/// </summary>
		protected internal bool FMasksAsText;

		/// <summary>
		/// Switches plain integers, long integers, non-text enumerations, booleans, date-times and
		/// intervals to the '0x' form.
		/// </summary>
		protected internal bool FValuesAsHex;

		/// <summary>
		/// When clear, structure nodes are written without a 'type' member.
		/// </summary>
		protected internal bool FShowStructure;


		protected internal override string GetContentType()
		{
			string result = "application/json";
			return result;
		}

		/// <summary>
		/// Builds one JSON object per node and recurses into structure children in order, so the
		/// JSON mirrors the node tree. Every value, including numbers and booleans, is stored with
		/// SetStringValue. Data types outside the switch get no 'value' member.
		/// </summary>
		protected internal SBJSON.TElJsonObject InternalEncode(TElKMIPNode AMessageNode)
		{
			SBJSON.TElJsonObject result = new SBJSON.TElJsonObject();
			if (FTagsAsText)
			{
				result.SetStringValue("tag", SBKMIPEncodingCommon.__Global.CamelCase(SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName)));
			}
			else
			{
				result.SetStringValue("tag", "0x" + SBUtils.__Global.BinaryToString(AMessageNode.TagName));
				result.SetStringValue("name", SBKMIPEncodingCommon.__Global.CamelCase(SBKMIPEncodingCommon.__Global.TagNameByValue(AMessageNode.TagName)));
			}
			// The type member is omitted only for structures when ShowStructure is off; every
			// other type always carries it.
			if (!(AMessageNode.TagType == (int)SBKMIPConstants.TKMIPDataType.dtStructure && !FShowStructure))
			{
				result.SetStringValue("type", SBKMIPEncodingCommon.__Global.TagTypeName(AMessageNode.TagType));
			}
			switch (AMessageNode.TagType)
			{
				case (int)SBKMIPConstants.TKMIPDataType.dtStructure:
				{
					SBJSON.TElJsonArray SubArray = new SBJSON.TElJsonArray();
					try
					{
						int LastI = AMessageNode.ChildNodesCount - 1;
						for (int I = 0; I <= LastI; I++)
						{
							SubArray.Append(InternalEncode(AMessageNode[I]));
						}
						result.SetArray("value", SubArray);
					}
					finally
					{
						object TempObj = SubArray;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						SubArray = (SBJSON.TElJsonArray)TempObj;
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtInteger:
				{
					if (AMessageNode.IsMask)
					{
						if (FMasksAsText)
						{
							result.SetStringValue("value", SBKMIPEncodingCommon.__Global.GetMaskAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger, "|"));
						}
						else
						{
							// Masks take this branch whenever FMasksAsText is off, so FValuesAsHex
							// has no effect on them.
							result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes32((uint)AMessageNode.ValueAsInteger)));
						}
					}
					else if (FValuesAsHex)
					{
						result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes32((uint)AMessageNode.ValueAsInteger)));
					}
					else
					{
						result.SetStringValue("value", AMessageNode.ValueAsString);
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtLongInteger:
				{
					if (FValuesAsHex)
					{
						result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes64(AMessageNode.ValueAsInt64)));
					}
					else if (AMessageNode.ValueAsInt64 >= 0x10000000000000)
					{
						result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes64(AMessageNode.ValueAsInt64)));
					}
					else
					{
						result.SetStringValue("value", AMessageNode.ValueAsString);
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtBigInteger:
				{
					// Big integers always carry the '0x' prefix; the decoder strips it if present.
					result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(AMessageNode.ValueAsByteArray));
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtEnumeration:
				{
					if (FEnumsAsText)
					{
						// Text form wins over hex. The lookup is keyed by EnumTagName, not by the
						// node's own tag.
						result.SetStringValue("value", SBKMIPEncodingCommon.__Global.GetEnumAsText(AMessageNode.EnumTagName, AMessageNode.ValueAsInteger));
					}
					else if (FValuesAsHex)
					{
						result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes32((uint)AMessageNode.ValueAsInteger)));
					}
					else
					{
						result.SetStringValue("value", AMessageNode.ValueAsString);
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtBoolean:
				{
					if (FValuesAsHex)
					{
						if (AMessageNode.ValueAsBoolean)
						{
							// Booleans in hex use the 64-bit byte form, which GetInt64Value,
							// accepting only 8 bytes, can read back. The decoder treats only the
							// value 1 as true.
							result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes64(1)));
						}
						else
						{
							result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes64(0)));
						}
					}
					else if (AMessageNode.ValueAsBoolean)
					{
						result.SetStringValue("value", "true");
					}
					else
					{
						result.SetStringValue("value", "false");
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtTextString:
				{
					result.SetStringValue("value", AMessageNode.ValueAsString);
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtByteString:
				{
					// Byte strings get no '0x' prefix, unlike big integers, and the decoder
					// converts the whole string without stripping one.
					result.SetStringValue("value", SBUtils.__Global.BinaryToString(AMessageNode.ValueAsByteArray));
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtDateTime:
				{
					if (FValuesAsHex)
					{
						// Hex date-times are the Unix time in 64-bit byte form. The decoder
						// recognises them by the '0x' prefix and converts them back with
						// UnixTimeToDateTime.
						result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes64(SBUtils.__Global.DateTimeToUnixTime(AMessageNode.ValueAsDateTime))));
					}
					else
					{
						result.SetStringValue("value", SBUtils.__Global.DateTimeToISO8601Time(AMessageNode.ValueAsDateTime, false));
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtInterval:
				{
					if (FValuesAsHex)
					{
						// Intervals in hex use the 32-bit byte form and are read back through
						// GetIntegerValue.
						result.SetStringValue("value", "0x" + SBUtils.__Global.BinaryToString(SBUtils.__Global.GetBytes32((uint)AMessageNode.ValueAsInteger)));
					}
					else
					{
						result.SetStringValue("value", AMessageNode.ValueAsString);
					}
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts either "0x" followed by exactly 16 hex digits (8 bytes) or decimal text. Any
		/// other byte count, or text that does not parse, throws EElKMIPError.
		/// </summary>
		protected internal long GetInt64Value(string Value)
		{
			long result = 0;
			string S = Value;
			// Only text starting with '0x' takes the hex path; anything else is handed to
			// StrToInt64 as decimal.
			if (SBStrUtils.__Global.StringIndexOf(S, "0x") == 0)
			{
				S = SBStrUtils.__Global.StringRemove(S, 0, 2);
				int count = 0;
				byte[] res = null;
				// StringToBinary is called twice with a resize to the reported count in between,
				// so the second call gets a buffer of that size. The final resize trims to the
				// count the second call reports.
				SBUtils.__Global.StringToBinary(S,ref res, ref count);
				SBUtils.__Global.SetLength(ref res, count);
				SBUtils.__Global.StringToBinary(S,ref res, ref count);
				SBUtils.__Global.SetLength(ref res, count);
				// For example, '0x0000000000000010' gives 8 bytes and reads as 16, while '0x10'
				// gives one byte and throws.
				if (count == 8)
				{
					result = SBUtils.__Global.GetInt64BEFromByteArray(res, 0);
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid integer value");
				}
			}
			else
			{
				try
				{
					result = SBStrUtils.__Global.StrToInt64(S);
				}
				catch ( Exception )
				{
					// The failure is logged with the offending text, then rethrown as a KMIP
					// error, so the caller sees 'Invalid JSON Message' rather than the parse
					// exception.
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "GetInt64Value", "Invalide integer value: " + S);
					}
					throw new SBKMIPConstants.EElKMIPError("Invalid JSON Message");
				}
			}
			return result;
		}

		/// <summary>
		/// A 'tag' starting with '0x' is converted to raw tag bytes; any other text is looked up as
		/// a tag name. These are the two forms InternalEncode writes, depending on TagsAsText.
		/// </summary>
		protected internal byte[] GetNodeTagName(SBJSON.TElJsonObject AJsonObject)
		{
			int count = 0;
			string S = AJsonObject.GetStringValue("tag");
			byte[] result = null;
			if (SBStrUtils.__Global.StringIndexOf(S, "0x") == 0)
			{
				S = SBStrUtils.__Global.StringRemove(S, 0, 2);
				SBUtils.__Global.StringToBinary(S,ref result, ref count);
				SBUtils.__Global.SetLength(ref result, count);
				SBUtils.__Global.StringToBinary(S,ref result, ref count);
				SBUtils.__Global.SetLength(ref result, count);
			}
			else
			{
				result = SBKMIPEncodingCommon.__Global.TagValueByName(S, true);
			}
			return result;
		}

		/// <summary>
		/// Decodes an Attribute structure, whose value child cannot be decoded alone because its
		/// enumeration or mask meaning depends on the sibling Attribute Name. A child node is added
		/// for each JSON element; name and index children are filled at once, while the value child
		/// is only remembered. After the loop, the value is decoded using the tag that the name
		/// text maps to.
		/// </summary>
		protected internal void DecodeAttribute(SBJSON.TElJsonObject AParentJsonObject, TElKMIPNode AParentNode)
		{
			int J = - 1;
			int AttrIndex = - 1;
			int AttrValueIndex = - 1;
			byte[] AttrNameValue = new byte[0];
			SBJSON.TElJsonArray AttributeJson = AParentJsonObject.GetArray("value");
			int LastI = AttributeJson.Length - 1;
			for (int I = 0; I <= LastI; I++)
			{
				// Elements with any other tag still get a child node, with only the tag set.
				J = AParentNode.AddChildNode(null);
				AParentNode[J].TagName = GetNodeTagName(AttributeJson.GetObject(I));
				if (SBUtils.__Global.CompareContent(AParentNode[J].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
				{
					AParentNode[J].TagType = (int)SBKMIPConstants.TKMIPDataType.dtTextString;
					AParentNode[J].ValueAsString = AttributeJson.GetObject(I).GetStringValue("value");
					try
					{
						// Not an error if the name doesn't match any known tag
						AttrNameValue = SBKMIPEncodingCommon.__Global.TagValueByName(AParentNode[J].ValueAsString, false);
					}
					catch ( Exception )
					{
					}
				}
				else
				{
					if (SBUtils.__Global.CompareContent(AParentNode[J].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX))
					{
						AParentNode[J].TagType = (int)SBKMIPConstants.TKMIPDataType.dtInteger;
						AParentNode[J].ValueAsInteger = GetIntegerValue(AttributeJson.GetObject(I).GetStringValue("value"));
					}
					else
					{
						if (SBUtils.__Global.CompareContent(AParentNode[J].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE))
						{
							AParentNode[J].TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(AttributeJson.GetObject(I).GetStringValue("type",""));
							AttrValueIndex = I;
							AttrIndex = J;
						}
					}
				}
			}
			// An enumeration or mask value can only be interpreted through the attribute name, so
			// a name that maps to no tag is rejected for those types. Other value types do not
			// need it.
			if ((AttrNameValue == null || AttrNameValue.Length == 0)
				 && (AParentNode[AttrIndex].IsMask || AParentNode[AttrIndex].TagType ==
				(int)SBKMIPConstants.TKMIPDataType.dtEnumeration)
			)
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid JSON Message");
			}
			if (AttrValueIndex >= 0)
			{
				AParentNode[AttrIndex].EnumTagName = AttrNameValue;
				if (AParentNode[AttrIndex].IsMask)
				{
					AParentNode[AttrIndex].ValueAsInteger = SBKMIPEncodingCommon.__Global.GetMaskValue(AttrNameValue, AttributeJson.GetObject(AttrValueIndex).GetStringValue("value"), "|");
				}
				else if (AParentNode[AttrIndex].TagType == (int)SBKMIPConstants.TKMIPDataType.dtEnumeration)
				{
					AParentNode[AttrIndex].ValueAsInteger = SBKMIPEncodingCommon.__Global.GetEnumValue(AttrNameValue, AttributeJson.GetObject(AttrValueIndex).GetStringValue("value"), true, FEnumerationLiberalMode);
				}
				else
				{
					// Values of other types, including structures, go through the general decoder,
					// which sets the child's tag and type again from the JSON element.
					InternalDecode(AttributeJson.GetObject(AttrValueIndex), AParentNode[AttrIndex]);
				}
			}
		}

		/// <summary>
		/// Sets tag and type from the JSON object, then fills the value according to the type.
		/// Structures recurse into a new child per array element, except Attribute structures,
		/// which go to DecodeAttribute. A structure without a 'value' array gets no children, and
		/// types outside the switch keep only tag and type.
		/// </summary>
		protected internal void InternalDecode(SBJSON.TElJsonObject AJsonObject, TElKMIPNode ANode)
		{
			int J = 0;
			string S = string.Empty;
			byte[] S1 = null;
			ANode.TagName = GetNodeTagName(AJsonObject);
			ANode.TagType = SBKMIPEncodingCommon.__Global.TagTypeValue(AJsonObject.GetStringValue("type",""));
			SBJSON.TElJsonArray SubArray = null;
			switch (ANode.TagType)
			{
				case (int)SBKMIPConstants.TKMIPDataType.dtStructure:
				{
					if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
					{
						DecodeAttribute(AJsonObject, ANode);
					}
					else
					{
						SubArray = AJsonObject.GetArrayIfExists("value");
						if (SubArray != null)
						{
							int LastI = SubArray.Length - 1;
							for (int I = 0; I <= LastI; I++)
							{
								InternalDecode(SubArray.GetObject(I), ANode[ANode.AddChildNode(null)]);
							}
						}
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtInteger:
				{
					// Plain integer and enumeration nodes use their own tag as the key for mask
					// and enum lookups, whereas attribute values use the attribute name via
					// DecodeAttribute.
					ANode.EnumTagName = ANode.TagName;
					if (ANode.IsMask)
					{
						ANode.ValueAsInteger = SBKMIPEncodingCommon.__Global.GetMaskValue(ANode.EnumTagName, AJsonObject.GetStringValue("value"), "|");
					}
					else
					{
						ANode.ValueAsInteger = GetIntegerValue(AJsonObject.GetStringValue("value"));
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtLongInteger:
				{
					ANode.ValueAsInt64 = GetInt64Value(AJsonObject.GetStringValue("value"));
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtBigInteger:
				{
					S = AJsonObject.GetStringValue("value");
					if (SBStrUtils.__Global.StringIndexOf(S, "0x") == 0)
					{
						S = SBStrUtils.__Global.StringRemove(S, 0, 2);
					}
					J = 0;
					SBUtils.__Global.StringToBinary(S,ref S1, ref J);
					SBUtils.__Global.SetLength(ref S1, J);
					SBUtils.__Global.StringToBinary(S,ref S1, ref J);
					SBUtils.__Global.SetLength(ref S1, J);
					ANode.ValueAsByteArray = S1;
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtEnumeration:
				{
					ANode.EnumTagName = ANode.TagName;
					ANode.ValueAsInteger = SBKMIPEncodingCommon.__Global.GetEnumValue(ANode.EnumTagName, AJsonObject.GetStringValue("value"), true, FEnumerationLiberalMode);
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtBoolean:
				{
					S = AJsonObject.GetStringValue("value");
					// Hex booleans go through GetInt64Value, so they must be exactly eight bytes,
					// and only the value 1 gives true. Without the prefix, only text that
					// StringEquals matches to 'true' gives true; anything else gives false.
					if (SBStrUtils.__Global.StringIndexOf(S, "0x") == 0)
					{
						if (GetInt64Value(S) == 1)
						{
							ANode.ValueAsBoolean = true;
						}
						else
						{
							ANode.ValueAsBoolean = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(S, "true"))
					{
						ANode.ValueAsBoolean = true;
					}
					else
					{
						ANode.ValueAsBoolean = false;
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtTextString:
				{
					ANode.ValueAsString = AJsonObject.GetStringValue("value");
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtByteString:
				{
					J = 0;
					// Unlike big integers, no '0x' prefix is stripped here, matching the encoder,
					// which writes byte strings without one.
					SBUtils.__Global.StringToBinary(AJsonObject.GetStringValue("value"),ref S1, ref J);
					SBUtils.__Global.SetLength(ref S1, J);
					SBUtils.__Global.StringToBinary(AJsonObject.GetStringValue("value"),ref S1, ref J);
					SBUtils.__Global.SetLength(ref S1, J);
					ANode.ValueAsByteArray = S1;
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtDateTime:
				{
					S = AJsonObject.GetStringValue("value");
					// A '0x' prefix means a 64-bit Unix time; anything else is parsed as ISO 8601.
					if (SBStrUtils.__Global.StringIndexOf(S, "0x") == 0)
					{
						ANode.ValueAsDateTime = SBUtils.__Global.UnixTimeToDateTime(GetInt64Value(S));
					}
					else
					{
						ANode.ValueAsDateTime = SBUtils.__Global.ISO8601TimeToDateTime(S);
					}
					break;
				}
				case (int)SBKMIPConstants.TKMIPDataType.dtInterval:
				{
					ANode.ValueAsInteger = GetIntegerValue(AJsonObject.GetStringValue("value"));
					break;
				}
			}
		}

		/// <summary>
		/// Defaults give hex tags with a 'name' member, numeric enumerations, masks in '0x' form,
		/// decimal numbers, structures without a 'type' member, and liberal enumeration matching on
		/// decode.
		/// </summary>
		public TElKMIPJSONEncoder()
		{
			FTagsAsText = false;
			FEnumsAsText = false;
			FMasksAsText = false;
			FValuesAsHex = false;
			FShowStructure = false;
			FEnumerationLiberalMode = true;
		}

		/// <summary>
		/// Encodes to a byte array first, then writes it to the stream; the local buffer is
		/// released even if the write throws.
		/// </summary>
		public override void Encode(TElKMIPNode AMessageNode, System.IO.Stream AMessage)
		{
			byte[] LocalMessage = null;
			try
			{
				Encode(AMessageNode, ref LocalMessage);
				SBStreams.__Global.StreamWrite(AMessage,LocalMessage);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LocalMessage);
			}
		}

		/// <summary>
		/// Builds a JSON object tree with InternalEncode, serialises it with Write and converts the
		/// text to bytes. The tree is freed whether or not serialising succeeds. Dumping before and
		/// after happens only when a dumper exists and is not switched off.
		/// </summary>
		public override void Encode(TElKMIPNode AMessageNode,ref byte[] AMessage)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", "Input Node:");
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", AMessageNode);
			}
			SBJSON.TElJsonObject JResult = InternalEncode(AMessageNode);
			try
			{
				AMessage = SBUtils.__Global.BytesOfString(JResult.Write());
			}
			finally
			{
				object TempObj = JResult;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JResult = (SBJSON.TElJsonObject)TempObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Encode", AMessage, 0, AMessage != null ? AMessage.Length : 0);
			}
		}

		/// <summary>
		/// Reads the whole stream as text, parses it and decodes it into AMessageNode. The JSON
		/// object is freed even if parsing or decoding throws, in which case the node may be left
		/// partly filled.
		/// </summary>
		public override void Decode(System.IO.Stream AMessage, TElKMIPNode AMessageNode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				if (AMessage != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Input message:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessage);
				}
			}
			SBJSON.TElJsonObject JMessage = new SBJSON.TElJsonObject();
			try
			{
				JMessage.Text = SBUtils.__Global.StringOfBytes(SBStreams.__Global.StreamReadAll(AMessage));
				InternalDecode(JMessage, AMessageNode);
			}
			finally
			{
				object TempObj = JMessage;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JMessage = (SBJSON.TElJsonObject)TempObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Result:");
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessageNode);
			}
		}

		/// <summary>
		/// Works like the stream overload but takes the text straight from the byte array.
		/// </summary>
		public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Input message:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessage, 0, AMessage != null ? AMessage.Length : 0);
			}
			SBJSON.TElJsonObject JMessage = new SBJSON.TElJsonObject();
			try
			{
				JMessage.Text = SBUtils.__Global.StringOfBytes(AMessage);
				InternalDecode(JMessage, AMessageNode);
			}
			finally
			{
				object TempObj = JMessage;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JMessage = (SBJSON.TElJsonObject)TempObj;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", "Result:");
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageJSONEncoding", "TElKMIPJSONEncoder", "Decode", AMessageNode);
			}
		}

		public bool TagsAsText
		{
			get
			{
				return FTagsAsText;
			}
			set
			{
				FTagsAsText = value;
			}
		}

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
		/// Affects encoding only; the decoder recognises '0x' for long integers, booleans,
		/// date-times and big integers whatever this is set to.
		/// </summary>
		public bool ValuesAsHex
		{
			get
			{
				return FValuesAsHex;
			}
			set
			{
				FValuesAsHex = value;
			}
		}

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
		/// Read only when decoding enumerations, where it is passed to GetEnumValue; encoding
		/// ignores it.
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
