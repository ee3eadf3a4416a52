/*
 * Converts KMIP node trees to and from TTLV binary form. Encoding recurses through InternalEncode,
 * which emits a 3-byte tag, a 1-byte type, a 4-byte length and a value padded to a multiple of 8
 * bytes. Decoding stores the whole input in FMessage, checks the outer structure header, and lets
 * InternalDecode walk the bytes. Nested structures recurse, and Attribute structures go to
 * DecodeAttribute, which uses the attribute name to interpret the value. All value readers index
 * into FMessage, so a Decode call must set it before any of them run.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBKMIPConstants;
using SBUtils;
using SBStreams;
using SBKMIPEncodingCommon;
using SBTypes;
using SBDumper;
using static SBUtils.__Global;
using static SBKMIPEncodingCommon.__Global;
using System.IO;

namespace SBKMIPMessageEncoding
{
	public partial class TElKMIPTTLVEncoder : TElKMIPEncoder
	{
		/// <summary>
		/// The message currently being decoded. Every offset passed to the decode helpers is an
		/// index into this buffer, and each Decode call replaces it.
		/// </summary>
		protected internal byte[] FMessage;
		
		
		protected internal override string GetContentType()
		{
			string result = "application/octet-stream";
			return result;
		}
		
		/// <summary>
		/// Builds the full TTLV bytes for one node: its header followed by its value. A structure's
		/// value is the concatenation of each child's complete encoding, and those encodings are
		/// already padded, so the structure's length is their total size.
		/// </summary>
		protected internal byte[] InternalEncode(TElKMIPNode AMessageNode)
		{
			int ValueLength = 0, TagLength;
			byte[] ValueArray = null;
			ValueLength = 0;
			switch (AMessageNode.TagType)
			{
				case SB_KMIP_TAG_TYPE_STRUCTURE:
					ValueArray = EmptyArray();
					for (int i = 0; i < AMessageNode.ChildNodesCount; i++)
						ValueArray = SBConcatArrays(ValueArray, InternalEncode(AMessageNode[i]));
					ValueLength = ValueArray != null ? ValueArray.Length : 0;
					break;
				case SB_KMIP_TAG_TYPE_INTEGER:
				case SB_KMIP_TAG_TYPE_ENUMERATION:
					// The 4-byte value gets 4 zero bytes appended to fill an 8-byte slot. The
					// length field still says 4.
					ValueArray = SuffixByteArray(GetBytes32((uint) AMessageNode.ValueAsInteger), 4, 0);
					ValueLength = 4;
					break;
				case SB_KMIP_TAG_TYPE_LONG_INTEGER:
					ValueArray = GetBytes64(AMessageNode.ValueAsInt64);
					ValueLength = 8;
					break;
				case SB_KMIP_TAG_TYPE_BIG_INTEGER:
					// Here TagLength holds the raw byte count. The value is rounded up to a
					// multiple of 8 with zero bytes placed in front. For example, 5 bytes give
					// length 8, with 3 leading zeros. The length field carries the padded size.
					TagLength = AMessageNode.ValueAsByteArray != null ? AMessageNode.ValueAsByteArray.Length : 0;
					if (TagLength % 8 != 0)
						ValueLength = (TagLength / 8 + 1) * 8;
					else
						ValueLength = TagLength;
					ValueArray = PrefixByteArray(AMessageNode.ValueAsByteArray, ValueLength - TagLength, 0);
					break;
				case SB_KMIP_TAG_TYPE_INTERVAL:
					ValueArray = SuffixByteArray(GetBytes32((uint) AMessageNode.ValueAsInteger), 4, 0);
					ValueLength = 4;
					break;
				case SB_KMIP_TAG_TYPE_BOOLEAN:
					// The value is 8 bytes: the last byte is 1 for true and all bytes are zero for
					// false.
					if (AMessageNode.ValueAsBoolean)
						ValueArray = BytesOfString("\u0000\u0000\u0000\u0000\u0000\u0000\u0000\u0001");
					else
						ValueArray = BytesOfString("\u0000\u0000\u0000\u0000\u0000\u0000\u0000\u0000");
					ValueLength = 8;
					break;
				case SB_KMIP_TAG_TYPE_TEXT_STRING:
				case SB_KMIP_TAG_TYPE_BYTE_STRING:
					// Strings are handled the other way round from big integers. The length field
					// keeps the unpadded size, and the zero padding is appended after the value.
					// For example, a 5-byte string is written with length 5, followed by 8 value
					// bytes (the string plus 3 zeros).
					ValueLength = AMessageNode.ValueAsByteArray != null ? AMessageNode.ValueAsByteArray.Length : 0;
					if (ValueLength % 8 != 0)
						TagLength = (ValueLength / 8 + 1) * 8;
					else
						TagLength = ValueLength;
					ValueArray = SuffixByteArray(AMessageNode.ValueAsByteArray, TagLength - ValueLength, 0);
					break;
				case SB_KMIP_TAG_TYPE_DATE_TIME:
					ValueArray = GetBytes64(DateTimeToUnixTime(AMessageNode.ValueAsDateTime));
					ValueLength = 8;
					break;
			}
			// TagName is written as is, so it must hold exactly the 3 tag bytes. Types not listed
			// in the switch reach this point with length 0 and no value array.
			byte[] result = SBConcatMultipleArrays(new byte[][] { AMessageNode.TagName, GetByteArrayFromByte((byte) AMessageNode.TagType), GetBytes32((uint) ValueLength), ValueArray });
			return result;
		}
		
		/// <summary>
		/// Parses the children of an Attribute structure within the given byte range of FMessage.
		/// Decoding of the Attribute Value child is deferred until the whole range has been
		/// scanned. Only by then is the Attribute Name known, and that name is resolved to a tag
		/// which tells how an integer or enumeration value should be read.
		/// </summary>
		protected internal void DecodeAttribute(int StartIndex, int DecodeLength, TElKMIPNode AParentNode)
		{
			int TagLength, NodeLength, NodeIndex;
			int VStart = -1;
			int VLength = 0;
			int NUnknownNode = -1;
			byte[] TagName = EmptyArray();
			int i1 = StartIndex;
			while (true)
			{
				// More than an 8-byte header must remain in the range, otherwise the message is
				// rejected.
				if (DecodeLength + StartIndex - i1 <= 8)
					throw new EElKMIPError("Invalid TTLV Message");
				NodeIndex = AParentNode.AddChildNode(null);
				AParentNode[NodeIndex].TagName = CloneArray(FMessage, i1, 3);
				// TagLength is reused here: it first holds the type byte at offset 3, and later
				// the value length read from offsets 4 to 7.
				TagLength = FMessage[i1 + 3];
				switch (TagLength)
				{
					case SB_KMIP_TAG_TYPE_STRUCTURE:
					case SB_KMIP_TAG_TYPE_INTEGER:
					case SB_KMIP_TAG_TYPE_LONG_INTEGER:
					case SB_KMIP_TAG_TYPE_BIG_INTEGER:
					case SB_KMIP_TAG_TYPE_ENUMERATION:
					case SB_KMIP_TAG_TYPE_BOOLEAN:
					case SB_KMIP_TAG_TYPE_TEXT_STRING:
					case SB_KMIP_TAG_TYPE_BYTE_STRING:
					case SB_KMIP_TAG_TYPE_DATE_TIME:
					case SB_KMIP_TAG_TYPE_INTERVAL:
						AParentNode[NodeIndex].TagType = TagLength;
						break;
					default:
						throw new EElKMIPError("Invalid TTLV Message");

				}
				TagLength = GetIntegerValue(i1 + 4, 4);
				// NodeLength is the number of bytes left in the range after this header. The
				// declared value length must fit inside it.
				NodeLength = DecodeLength + StartIndex - i1 - 8;
				if (TagLength > NodeLength)
					throw new EElKMIPError("Invalid TTLV Message");
				if (CompareContent(AParentNode[NodeIndex].TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
				{
					AParentNode[NodeIndex].ValueAsByteArray = CloneArray(FMessage, i1 + 8, TagLength);
					// If the name cannot be resolved, the exception is swallowed and TagName stays
					// empty. The check after the loop handles that case.
					try
					{
						TagName = TagValueByName(AParentNode[NodeIndex].ValueAsString, false);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					if (CompareContent(AParentNode[NodeIndex].TagName, SB_KMIP_TAG_ATTRIBUTE_INDEX))
						AParentNode[NodeIndex].ValueAsInteger = GetIntegerValue(i1 + 8, TagLength);
				    else if (CompareContent(AParentNode[NodeIndex].TagName, SB_KMIP_TAG_ATTRIBUTE_VALUE))
				    {
				        // Only the header position and length are remembered here. The value
				        // itself is decoded after the loop.
				        VStart = i1;
				        VLength = TagLength;
				        NUnknownNode = NodeIndex;
				    }
				}
				// The next child starts after the 8-byte header plus the value rounded up to 8
				// bytes. For example, length 5 advances 16 bytes, and length 16 advances 24.
				if (TagLength % 8 != 0)
					i1 = i1 + (TagLength / 8 + 1) * 8 + 8;
				else
				    i1 = i1 + TagLength + 8;
			    if (!(i1 < DecodeLength + StartIndex))
			        break;
			}
		    // Without a resolved attribute name, an integer or enumeration value cannot be
		    // interpreted, so the message is rejected.
		    if (TagName != null ? TagName.Length == 0 : true)
			{
				if (AParentNode[NUnknownNode].TagType == SB_KMIP_TAG_TYPE_INTEGER || AParentNode[NUnknownNode].TagType == SB_KMIP_TAG_TYPE_ENUMERATION)
					throw new EElKMIPError("Invalid TTLV Message");
			}
			if (VStart >= 0)
			{
				switch (AParentNode[NUnknownNode].TagType)
				{
					case SB_KMIP_TAG_TYPE_STRUCTURE:
						// VStart points at the value's header, so its contents begin 8 bytes
						// further on.
						InternalDecode(VStart + 8, VLength, AParentNode[NUnknownNode]);
						break;
					case SB_KMIP_TAG_TYPE_INTEGER:
					case SB_KMIP_TAG_TYPE_ENUMERATION:
						// The resolved attribute-name tag, not the value's own tag, is stored as
						// the enumeration context.
						AParentNode[NUnknownNode].EnumTagName = TagName;
						AParentNode[NUnknownNode].ValueAsInteger = GetIntegerValue(VStart + 8, VLength);
						break;
					case SB_KMIP_TAG_TYPE_INTERVAL:
						AParentNode[NUnknownNode].ValueAsInteger = GetIntegerValue(VStart + 8, VLength);
						break;
					case SB_KMIP_TAG_TYPE_LONG_INTEGER:
						AParentNode[NUnknownNode].ValueAsInt64 = GetInt64Value(VStart + 8, VLength);
						break;
					case SB_KMIP_TAG_TYPE_BIG_INTEGER:
						AParentNode[NUnknownNode].ValueAsByteArray = CloneArray(FMessage, VStart + 8, VLength);
						break;
					case SB_KMIP_TAG_TYPE_BOOLEAN:
						AParentNode[NUnknownNode].ValueAsBoolean = GetBooleanValue(VStart + 8, VLength);
						break;
					case SB_KMIP_TAG_TYPE_TEXT_STRING:
					case SB_KMIP_TAG_TYPE_BYTE_STRING:
						AParentNode[NUnknownNode].ValueAsByteArray = CloneArray(FMessage, VStart + 8, VLength);
						break;
					case SB_KMIP_TAG_TYPE_DATE_TIME:
						AParentNode[NUnknownNode].ValueAsDateTime = GetDateTimeValue(VStart + 8, VLength);
						break;
				}
			}
		}
		
		/// <summary>
		/// Parses consecutive TTLV items in the given range of FMessage and appends each one as a
		/// child of AParentNode. A zero-length range leaves the parent with no children. Each child
		/// node is added before its header is validated, so when an exception is thrown the parent
		/// already holds that partly filled child.
		/// </summary>
		protected internal void InternalDecode(int StartIndex, int DecodeLength, TElKMIPNode AParentNode)
		{
			if (DecodeLength == 0)
			    return;
			int i1 = StartIndex;
			while (true)
			{
				if (DecodeLength + StartIndex - i1 < 8)
					throw new EElKMIPError("Invalid TTLV Message");
				int TagLength, NodeLength;
				var nodeIdx = AParentNode.AddChildNode(null);
				AParentNode[nodeIdx].TagName = CloneArray(FMessage, i1, 3);
				TagLength = FMessage[i1 + 3];
				switch (TagLength)
				{
					case SB_KMIP_TAG_TYPE_STRUCTURE:
					case SB_KMIP_TAG_TYPE_INTEGER:
					case SB_KMIP_TAG_TYPE_LONG_INTEGER:
					case SB_KMIP_TAG_TYPE_BIG_INTEGER:
					case SB_KMIP_TAG_TYPE_ENUMERATION:
					case SB_KMIP_TAG_TYPE_BOOLEAN:
					case SB_KMIP_TAG_TYPE_TEXT_STRING:
					case SB_KMIP_TAG_TYPE_BYTE_STRING:
					case SB_KMIP_TAG_TYPE_DATE_TIME:
					case SB_KMIP_TAG_TYPE_INTERVAL:
						AParentNode[nodeIdx].TagType = TagLength;
						break;
					default:
						throw new EElKMIPError("Invalid TTLV Message");
				}
				// NodeLength is the declared value length. TagLength is reused to hold the bytes
				// remaining after the header, and the value must fit within them.
				NodeLength = GetIntegerValue(i1 + 4, 4);
				TagLength = DecodeLength + StartIndex - i1 - 8;
				if (NodeLength > TagLength)
					throw new EElKMIPError("Invalid TTLV Message");
				switch (AParentNode[nodeIdx].TagType)
				{
					case SB_KMIP_TAG_TYPE_STRUCTURE:
						// Attribute structures need the name-driven parsing in DecodeAttribute.
						// All other structures recurse here.
						if (CompareContent(AParentNode[nodeIdx].TagName, SB_KMIP_TAG_ATTRIBUTE))
							DecodeAttribute(i1 + 8, NodeLength, AParentNode[nodeIdx]);
						else
							InternalDecode(i1 + 8, NodeLength, AParentNode[nodeIdx]);
						break;
					case SB_KMIP_TAG_TYPE_INTEGER:
					case SB_KMIP_TAG_TYPE_ENUMERATION:
						// Plain enumerations are interpreted against their own tag.
						AParentNode[nodeIdx].EnumTagName = AParentNode[nodeIdx].TagName;
						AParentNode[nodeIdx].ValueAsInteger = GetIntegerValue(i1 + 8, NodeLength);
						break;
					case SB_KMIP_TAG_TYPE_INTERVAL:
						AParentNode[nodeIdx].ValueAsInteger = GetIntegerValue(i1 + 8, NodeLength);
						break;
					case SB_KMIP_TAG_TYPE_LONG_INTEGER:
						AParentNode[nodeIdx].ValueAsInt64 = GetInt64Value(i1 + 8, NodeLength);
						break;
					case SB_KMIP_TAG_TYPE_BIG_INTEGER:
						AParentNode[nodeIdx].ValueAsByteArray = CloneArray(FMessage, i1 + 8, NodeLength);
						break;
					case SB_KMIP_TAG_TYPE_BOOLEAN:
						AParentNode[nodeIdx].ValueAsBoolean = GetBooleanValue(i1 + 8, NodeLength);
						break;
					case SB_KMIP_TAG_TYPE_TEXT_STRING:
					case SB_KMIP_TAG_TYPE_BYTE_STRING:
						AParentNode[nodeIdx].ValueAsByteArray = CloneArray(FMessage, i1 + 8, NodeLength);
						break;
					case SB_KMIP_TAG_TYPE_DATE_TIME:
						AParentNode[nodeIdx].ValueAsDateTime = GetDateTimeValue(i1 + 8, NodeLength);
						break;
				}
				// The offset advances by the header plus the padded value. The loop ends once the
				// offset reaches or passes the end of the range.
				if (NodeLength % 8 != 0)
					i1 = i1 + (NodeLength / 8 + 1) * 8 + 8;
				else
				    i1 = i1 + NodeLength + 8;
			    if (!(i1 < DecodeLength + StartIndex))
			        break;
			}
		}
		
		/// <summary>
		/// Accepts only exactly 8 bytes and reads them as a big-endian 64-bit value from FMessage.
		/// Any other length is rejected.
		/// </summary>
		protected internal long GetInt64Value(int StartIndex, int ValueLength)
		{
			long result;
			if (ValueLength == 8)
				result = GetInt64BEFromByteArray(FMessage, StartIndex);
			else
				throw new EElKMIPError("Invalid TTLV Message");
			return result;
		}
		
		/// <summary>
		/// Requires exactly 8 bytes. It returns true only for seven zero bytes followed by 1. Any
		/// other 8-byte pattern yields false, not an error.
		/// </summary>
		protected internal bool GetBooleanValue(int StartIndex, int ValueLength)
		{
			if (ValueLength != 8)
				throw new EElKMIPError("Invalid TTLV Message");
			bool result;
			if (CompareContent(FMessage, StartIndex, ValueLength, BytesOfString("\u0000\u0000\u0000\u0000\u0000\u0000\u0000\u0001")))
				result = true;
			else
				result = false;
			return result;
		}
		
		/// <summary>
		/// Reads the 8-byte value as Unix time and converts it to a DateTime.
		/// </summary>
		protected internal DateTime GetDateTimeValue(int StartIndex, int ValueLength)
		{
			DateTime result;
			if (ValueLength == 8)
				result = UnixTimeToDateTime(GetInt64Value(StartIndex, ValueLength));
			else
				throw new EElKMIPError("Invalid TTLV Message");
			return result;
		}
		
		/// <summary>
		/// Encodes into a temporary array and writes it to the stream. The finally block releases
		/// that array even if the write throws.
		/// </summary>
		public override void Encode(TElKMIPNode AMessageNode, Stream AMessage)
		{
			byte[] AM = null;
			try
			{
				Encode(AMessageNode, ref AM);
				SBStreams.__Global.StreamWrite(AMessage, AM);
			}
			finally
			{
				ReleaseArray(ref AM);
			}
		}

		public override void Encode(TElKMIPNode AMessageNode, ref byte[] AMessage)
		{
			// Dumping happens only when a dumper exists and its level is nonzero. The input tree
			// is logged at debug level and the resulting bytes at trace level.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", "Input Node:");
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", AMessageNode);
			}

			AMessage = InternalEncode(AMessageNode);

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Encode", AMessage, 0, AMessage != null ? AMessage.Length : 0);
			}
		}
		
		/// <summary>
		/// Reads the whole stream into FMessage, then applies the same checks as the byte-array
		/// overload.
		/// </summary>
		public override void Decode(Stream AMessage, TElKMIPNode AMessageNode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && AMessage != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Input message:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessage);
			}
			FMessage = SBStreams.__Global.StreamReadAll(AMessage);
			// At least 9 bytes are needed: the 8-byte root header and some content.
			if ((FMessage != null ? FMessage.Length : 0) <= 8)
				throw new EElKMIPError("Invalid TTLV Message");
			AMessageNode.TagName = CloneArray(FMessage, 0, 3);
			// The root must be a structure.
			if (FMessage[3] == SB_KMIP_TAG_TYPE_STRUCTURE)
			{
				AMessageNode.TagType = SB_KMIP_TAG_TYPE_STRUCTURE;
				int Length = GetIntegerValue(4, 4);
				// The root's declared length must equal exactly the rest of the message, so both
				// truncated input and trailing bytes are rejected. For example, a 24-byte message
				// needs a length field of 16.
				if (Length != (FMessage != null ? FMessage.Length : 0) - 8)
					throw new EElKMIPError("Invalid TTLV Message");
				InternalDecode(8, (FMessage != null ? FMessage.Length : 0) - 8, AMessageNode);
			}
			else
				throw new EElKMIPError("Invalid TTLV Message");
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Result:");
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessageNode);
			}
		}
		
		/// <summary>
		/// Takes the message from an array. The root TagName is set before the type check, so a
		/// rejected message can still leave it changed on AMessageNode.
		/// </summary>
		public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Input message:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessage, 0, AMessage != null ? AMessage.Length : 0);
			}
			FMessage = CloneArray(AMessage);
			if ((FMessage != null ? FMessage.Length : 0) <= 8)
				throw new EElKMIPError("Invalid TTLV Message");
			AMessageNode.TagName = CloneArray(FMessage, 0, 3);
			if (FMessage[3] == SB_KMIP_TAG_TYPE_STRUCTURE)
			{
				AMessageNode.TagType = SB_KMIP_TAG_TYPE_STRUCTURE;
				int Length = GetIntegerValue(4, 4);
				if (Length != (FMessage != null ? FMessage.Length : 0) - 8)
					throw new EElKMIPError("Invalid TTLV Message");
				InternalDecode(8, (FMessage != null ? FMessage.Length : 0) - 8, AMessageNode);
			}
			else
				throw new EElKMIPError("Invalid TTLV Message");
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", "Result:");
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPCommon", "SBKMIPMessageEncoding", "TElKMIPTTLVEncoder", "Decode", AMessageNode);
			}
		}
	}
}
