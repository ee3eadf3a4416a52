/*
 * Holds the shared ASN.1 helpers for tag objects: tag-number constants, global limits and flags,
 * error texts, and static routines that fill or read simple tags. The integer writers build a
 * minimal two's-complement byte string and store it with tag 2. The boolean writer stores one byte
 * with tag 1. The readers load a buffer into a temporary constrained tag, take its first field and
 * free the container in a finally block. GetTagDisplayName and GetTagByDisplayName translate
 * between tag numbers and text, and ASN1TagInfoFactory lazily creates one shared factory under the
 * global lock.
 */
using System;
using SBAsymmetricCrypto;
using SBASN1;
using SBUtils;
using SBConstants;


namespace SBASN1Tree
{
	public partial class __Global : System.Object{
		/// <summary>
		/// Constant aliases for enum members, so callers can name the members without qualifying
		/// the enum type.
		/// </summary>
		public const TSBASN1DisplayFormat adfDefault = TSBASN1DisplayFormat.adfDefault;
        public const TSBASN1DataSourceType dstBuffer = TSBASN1DataSourceType.dstBuffer;
        public const TSBASN1DataSourceType dstStream = TSBASN1DataSourceType.dstStream;
        public const TSBASN1DataSourceType dstVirtual = TSBASN1DataSourceType.dstVirtual;
        public const TSBASN1DataSourceType dstReference = TSBASN1DataSourceType.dstReference;
        public const TSBASN1StreamAccess saStoreStream = TSBASN1StreamAccess.saStoreStream;
        public const TSBASN1TagPathAction tpaContinue = TSBASN1TagPathAction.tpaContinue;
        public const TSBASN1TagPathAction tpaSkip = TSBASN1TagPathAction.tpaSkip;
        public const TSBASN1TagPathAction tpaTerminate = TSBASN1TagPathAction.tpaTerminate;
        /// <summary>
        /// Universal tag numbers, as they appear in the low bits of an identifier byte.
        /// </summary>
        public const int SB_ASN1_BOOLEAN = 1;
        public const int SB_ASN1_INTEGER = 2;
        public const int SB_ASN1_BITSTRING = 3;
        public const int SB_ASN1_OCTETSTRING = 4;
        public const int SB_ASN1_NULL = 5;
        public const int SB_ASN1_OBJECT = 6;
        public const int SB_ASN1_REAL = 9;
        public const int SB_ASN1_ENUMERATED = 10;
        public const int SB_ASN1_UTF8STRING = 12;
        public const int SB_ASN1_NUMERICSTR = 18;
        public const int SB_ASN1_PRINTABLESTRING = 19;
        public const int SB_ASN1_T61STRING = 20;
        /// <summary>
        /// Teletex shares number 20 with T61, so switch statements can carry only one of the two
        /// names as a case label.
        /// </summary>
        public const int SB_ASN1_TELETEXSTRING = 20;
        public const int SB_ASN1_VIDEOTEXSTRING = 21;
        public const int SB_ASN1_IA5STRING = 22;
        public const int SB_ASN1_UTCTIME = 23;
        public const int SB_ASN1_GENERALIZEDTIME = 24;
        public const int SB_ASN1_GRAPHICSTRING = 25;
        public const int SB_ASN1_VISIBLESTRING = 26;
        public const int SB_ASN1_GENERALSTRING = 27;
        public const int SB_ASN1_UNIVERSALSTRING = 28;
        public const int SB_ASN1_BMPSTRING = 30;
        /// <summary>
        /// SEQUENCE and SET are the universal numbers 16 and 17 with the constructed bit 32 added
        /// (16 | 32 = 48, 17 | 32 = 49).
        /// </summary>
        public const int SB_ASN1_SEQUENCE = 48;
        public const int SB_ASN1_SET = 49;
        /// <summary>
        /// Context-specific tags: class bit 128 plus the tag number gives the primitive form, and
        /// adding the constructed bit 32 gives the Ax form, e.g. 128 | 32 | 0 = 160 for [0].
        /// </summary>
        public const int SB_ASN1_A0_PRIMITIVE = 128;
        public const int SB_ASN1_A0 = 160;
        public const int SB_ASN1_A1_PRIMITIVE = 129;
        public const int SB_ASN1_A1 = 161;
        public const int SB_ASN1_A2_PRIMITIVE = 130;
        public const int SB_ASN1_A2 = 162;
        public const int SB_ASN1_A3_PRIMITIVE = 131;
        public const int SB_ASN1_A3 = 163;
        public const int SB_ASN1_A4_PRIMITIVE = 132;
        public const int SB_ASN1_A4 = 164;
        public const int SB_ASN1_A5_PRIMITIVE = 133;
        public const int SB_ASN1_A5 = 165;
        public const int SB_ASN1_A6_PRIMITIVE = 134;
        public const int SB_ASN1_A6 = 166;
        public const int SB_ASN1_A7_PRIMITIVE = 135;
        public const int SB_ASN1_A7 = 167;
        public const int SB_ASN1_A8_PRIMITIVE = 136;
        public const int SB_ASN1_A8 = 168;
        public const int SB_ASN1_A9_PRIMITIVE = 137;
        public const int SB_ASN1_A9 = 169;
        /// <summary>
        /// The constructed bit, the value separating SB_ASN1_An from SB_ASN1_An_PRIMITIVE.
        /// </summary>
        public const int SB_ASN1_CONSTRAINED_FLAG = 32;
		
		/// <summary>
		/// Process-wide settings, public and mutable; 33554432 is 2^25 bytes, or 32 MiB.
		/// </summary>
		public static int G_MaxASN1TreeDepth = 256;
		public static int G_MaxASN1BufferLength = 33554432;
		public static bool G_ASN1UseGlobalTagCache = true;
		public static bool G_ASN1CopyBuffers = false;
		public static bool G_StrictTypeChecksEnabled = true;
		/// <summary>
		/// Message texts for exceptions raised by the tree code.
		/// </summary>
		internal const string SEndOfStream = "End of stream reached";
		internal const string SMaxTreeDepthExceeded = "Max ASN.1 tree depth exceeded";
		internal const string SMaxBufferLengthExceeded = "Max ASN.1 buffer length exceeded";
		internal const string SUnsupportedOperationRead = "Unsupported operation: read";
		internal const string SInvalidASN1SimpleTagExpected = "Invalid ASN.1 record: simple tag expected, constrained found";
		internal const string SInvalidASN1ConstrainedTagExpected = "Invalid ASN.1 record: constrained tag expected, simple found";
		internal const string SStackIsEmpty = "Undefined length tag stack is empty";
		internal const string SInvalidASN1InconsistentStructure = "Inconsistent ASN.1 structure";
		internal const string SUnknownPath = "Unknown/disallowed ASN.1 path";
		internal const string SProcessingTerminated = "Processing terminated";
		internal const string SUnsupportedPathFormat = "Unsupported path format";
		internal const string SCantReturnAsyncDataInOnePassMode = "Cannot return data asynchronously in one-pass mode";
		internal const string SCantModifyReadOnlyTag = "Cannot modify a read-only tag";
		/// <summary>
		/// 16384 bytes, a 16 KiB scratch length.
		/// </summary>
		internal const int SB_ASN1SP_TMP_BUFFER_LENGTH = 16384;
		/// <summary>
		/// Equals long.MaxValue (2^63 - 1).
		/// </summary>
		internal const long SB_ASN1_MAXINT64 = 9223372036854775807;
		/// <summary>
		/// Backing field for ASN1TagInfoFactory(); it stays null until the first call.
		/// </summary>
		internal static TElASN1TagInfoFactory G_ASN1TagInfoFactory = null;
		
		/// <summary>
		/// Stores Buffer unchanged as an unsigned big-endian magnitude with tag 2, adding a zero
		/// byte when needed so the INTEGER reads as positive. Leading zero bytes already in Buffer
		/// are kept, so 00 00 05 is written as is.
		/// </summary>
		public static void asymWriteInteger(TElASN1SimpleTag Tag, byte[] Buffer)
		{
			byte[] tmpBuffer = default(byte[]);
			try {
				// A first byte of 128 or more would read as negative, so the copy is shifted right
				// by one behind a 00 byte; for example 80 01 becomes 00 80 01.
				if (Buffer[0] >= 128)
				{
					tmpBuffer = new byte[(Buffer != null ? ((System.Array)Buffer).Length : 0) + 1];
					tmpBuffer[0] = (byte)(0);
					SBUtils.__Global.SBMove(Buffer, 0, tmpBuffer, 1, (Buffer != null ? ((System.Array)Buffer).Length : 0));
				}
				else
				{
					tmpBuffer = new byte[(Buffer != null ? ((System.Array)Buffer).Length : 0)];
					SBUtils.__Global.SBMove(Buffer, 0, tmpBuffer, 0, (Buffer != null ? ((System.Array)Buffer).Length : 0));
				}
				// Tag id 2 is SB_ASN1_INTEGER.
				Tag.TagId = 2;
				Tag.Content = tmpBuffer;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuffer);
			}
		}
		
		/// <summary>
		/// Encodes Value as a minimal-length INTEGER content. The bit pattern is taken as unsigned
		/// 32-bit, so negative inputs produce a positive five-byte value; for example -1 gives 00
		/// FF FF FF FF.
		/// </summary>
		public static void ASN1WriteInteger(TElASN1SimpleTag Tag, int Value)
		{
			byte[] oldBuffer = null;
			byte[] newBuffer = null;
			Tag.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
			// Zero cannot go through the trimming path because every byte is zero, so it gets the
			// single byte 00.
			if (Value == 0)
			{
				SBUtils.__Global.SetLength(ref newBuffer, 1);
				newBuffer[0] = (byte)(0);
			}
			else
			{
				int offset, size;
				int high = 0;
				size = 4;
				// A set top bit needs a fifth byte that stays 00 at index 0, and high = 1 makes
				// GetBytes32 write the four value bytes after it.
				if ((uint)(Value) > 2147483647)
				{
					size = 5;
					high = 1;
				}
				SBUtils.__Global.SetLength(ref newBuffer, size);
				if (high == 1)
				{
					newBuffer[0] = (byte)(0);
				}
				SBUtils.__Global.GetBytes32((uint)(Value), ref newBuffer, high);
				offset = high;
				// Skips zero bytes from index high. Value is non-zero, so a non-zero byte exists
				// and offset stays below size.
				for (; offset < size; offset++)
				{
					if (newBuffer[0 + offset] != 0)
						break;
				}
				// Backs up one byte when the first significant byte has its top bit set, keeping a
				// 00 sign byte. For bytes 00 00 00 80, offset stops at 3, becomes 2, and the
				// result is 00 80. In the five-byte case offset goes from 1 to 0, and the full
				// buffer is kept.
				if (newBuffer[0 + offset] >= 128)
				{
					offset--;
				}
				// Trims only when leading bytes beyond the sign slot can be dropped; the trimmed
				// slice replaces the full buffer.
				if (offset > high)
				{
					oldBuffer = newBuffer;
					newBuffer = SBUtils.__Global.CloneArray(oldBuffer, offset, size - offset);
					SBUtils.__Global.ReleaseArray(ref oldBuffer);
				}
			}
			Tag.Content = newBuffer;
			SBUtils.__Global.ReleaseArray(ref newBuffer);
		}
		
		/// <summary>
		/// Same trimming scheme as ASN1WriteInteger, over eight bytes, with a ninth 00 byte in
		/// front when the top byte is 128 or more.
		/// </summary>
		public static void ASN1WriteInteger64(TElASN1SimpleTag Tag, long Value)
		{
			byte[] oldBuffer = null;
			byte[] newBuffer = null;
			Tag.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
			if (Value == 0)
			{
				SBUtils.__Global.SetLength(ref newBuffer, 1);
				newBuffer[0] = (byte)(0);
			}
			else
			{
				int offset, size;
				int high = 0;
				size = 8;
				// Tests the most significant byte of the 64-bit value, so any negative long gets
				// the nine-byte form and is written as its unsigned bit pattern.
				if (((Value >> 56) & 255) >= 128)
				{
					size = 9;
					high = 1;
				}
				newBuffer = new byte[size];
				if (high == 1)
				{
					newBuffer[0] = (byte)(0);
				}
				// The value bytes start after the optional leading zero.
				SBUtils.__Global.GetBytes64(Value, ref newBuffer, 0 + high);
				offset = high;
				for (; offset < size; offset++)
				{
					if (newBuffer[0 + offset] != 0)
						break;
				}
				if (newBuffer[0 + offset] >= 128)
				{
					offset--;
				}
				if (offset > high)
				{
					oldBuffer = newBuffer;
					newBuffer = SBUtils.__Global.CloneArray(oldBuffer, offset, size - offset);
					SBUtils.__Global.ReleaseArray(ref oldBuffer);
				}
			}
			Tag.Content = newBuffer;
			SBUtils.__Global.ReleaseArray(ref newBuffer);
		}
		
		/// <summary>
		/// Returns the content of the only element in Data when Data parses and that element is
		/// primitive, and sets TagID to that element's tag. In every other case it returns an empty
		/// array with TagID 0: a failed load, zero or several top-level elements, or a constructed
		/// element.
		/// </summary>
		public static byte[] ASN1ReadSimpleValue(byte[] Data, ref int TagID)
		{
			TagID = 0;
			TElASN1ConstrainedTag container;
			byte[] result = SBUtils.__Global.EmptyArray();
			container = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The second argument is passed as false; the result is used only when the load
				// reports success.
				if (container.LoadFromBuffer(Data, false))
				{
					if ((container.Count == 1) && !container.GetField(0).IsConstrained)
					{
						result = ((TElASN1SimpleTag)container.GetField(0)).Content;
						TagID = container.GetField(0).TagId;
					}
				}
			}
			finally
			{
				object containerObj = container;
				SBUtils.__Global.FreeAndNil(ref containerObj);
				container = (TElASN1ConstrainedTag)containerObj;
			}
			return result;
		}
		
		/// <summary>
		/// True only for content that is exactly one byte of 255. Any other content yields false,
		/// including empty, null, longer content, or another non-zero byte.
		/// </summary>
		public static bool ASN1ReadBoolean(TElASN1SimpleTag Tag)
		{
			byte[] buf = Tag.Content;
			bool result = (buf != null ? ((System.Array)buf).Length : 0) == 1 && buf[0] == 255;
			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}
		
		/// <summary>
		/// Writes tag 1 with the single content byte 255 for true or 0 for false, which
		/// ASN1ReadBoolean reads back unchanged.
		/// </summary>
		public static void ASN1WriteBoolean(TElASN1SimpleTag Tag, bool Value)
		{
			Tag.TagId = SBASN1Tree.__Global.SB_ASN1_BOOLEAN;
			byte[] content;
			if (Value)
				content = SBUtils.__Global.GetByteArrayFromByte((byte)(255));
			else
				content = SBUtils.__Global.GetByteArrayFromByte((byte)(0));
			Tag.Content = content;
			SBUtils.__Global.ReleaseArray(ref content);
		}
		
		/// <summary>
		/// Picks a decoding by tag number. TagId selects the decoding only and is not checked
		/// against Data.
		/// </summary>
		public static string ASN1ReadString(byte[] Data, int TagId)
		{
			byte[] buf = SBUtils.__Global.EmptyArray();
			string result;
			switch (TagId)
			{
				// Numeric, printable, IA5 and visible strings share the StringOfBytes conversion,
				// which is also the default.
				case SB_ASN1_NUMERICSTR:
					
				case SB_ASN1_PRINTABLESTRING:
					
				case SB_ASN1_IA5STRING:
					
				case SB_ASN1_VISIBLESTRING:
					
					result = SBUtils.__Global.StringOfBytes(Data);
					break;

				// UTF-8 decodes the whole array; null Data gives a length of 0.
				case SB_ASN1_UTF8STRING:
					
					result = System.Text.Encoding.UTF8.GetString(Data, 0, (Data != null ? ((System.Array)Data).Length : 0));
					break;

				// BMP content is read as UTF-16. A leading FE FF marks big-endian and FF FE marks
				// little-endian, and the two marker bytes are dropped; for example FE FF 00 41
				// gives "A".
				case SB_ASN1_BMPSTRING:
					
					buf = Data;
					if ((buf != null ? ((System.Array)buf).Length : 0) >= 2 && buf[0] == 254 && buf[1] == 255)
					{
						result = System.Text.Encoding.BigEndianUnicode.GetString(buf, 2, (buf != null ? ((System.Array)buf).Length : 0) - 2);
					}
					else
					{
						if ((buf != null ? ((System.Array)buf).Length : 0) >= 2 && buf[0] == 255 && buf[1] == 254)
						{
							result = System.Text.Encoding.Unicode.GetString(buf, 2, (buf != null ? ((System.Array)buf).Length : 0) - 2);
						}
						else
						{
							// With no byte-order mark, the whole buffer is taken as big-endian
							// UTF-16.
							result = System.Text.Encoding.BigEndianUnicode.GetString(buf, 0, (buf != null ? ((System.Array)buf).Length : 0));
						}
					}
					break;

				// Tag numbers not listed, such as UTF8 cases beyond these, T61 or universal
				// strings, go through StringOfBytes.
				default:
					
					result = SBUtils.__Global.StringOfBytes(Data);
					break;

			}
			return result;
		}
		
		/// <summary>
		/// Wraps Value in a simple tag with TagID truncated to one byte and returns the serialized
		/// bytes.
		/// </summary>
		public static byte[] FormatAttributeValue(int TagID, byte[] Value)
		{
			TElASN1SimpleTag tag = TElASN1SimpleTag.CreateInstance();
			tag.TagId = (byte)(TagID);
			tag.Content = Value;
			int offset = 0;
			byte[] result = default(byte[]);
			// Saves in two passes. The first pass writes into an empty buffer, the buffer is then
			// resized to the offset it returns, and the second pass saves again. The final
			// SetLength cuts the result to the offset left by the second pass.
			SBUtils.__Global.SetLength(ref result, offset);
			tag.SaveToBuffer(ref result, ref offset);
			SBUtils.__Global.SetLength(ref result, offset);
			tag.SaveToBuffer(ref result, ref offset);
			SBUtils.__Global.SetLength(ref result, offset);
			return result;
		}
		
		/// <summary>
		/// Reverse of FormatAttributeValue: returns the serialized first top-level element of Value
		/// with WriteHeader cleared, and reports its tag. Any further top-level elements are
		/// ignored.
		/// </summary>
		public static byte[] UnformatAttributeValue(byte[] Value, out int TagID)
		{
			TElASN1ConstrainedTag container = TElASN1ConstrainedTag.CreateInstance();
			int offset;
			byte[] result = default(byte[]);
			try
			{
				// When the load fails or finds no elements, the result is a clone of the input and
				// TagID is 0, so callers get raw bytes back rather than an exception.
				if (container.LoadFromBuffer(Value, false))
				{
					if (container.Count > 0)
					{
						offset = 0;
						// WriteHeader is cleared before the same two-pass save used in
						// FormatAttributeValue.
						container.GetField(0).WriteHeader = false;
						SBUtils.__Global.SetLength(ref result, offset);
						container.GetField(0).SaveToBuffer(ref result, ref offset);
						SBUtils.__Global.SetLength(ref result, offset);
						container.GetField(0).SaveToBuffer(ref result, ref offset);
						SBUtils.__Global.SetLength(ref result, offset);
						TagID = container.GetField(0).TagId;
					}
					else
					{
						result = SBUtils.__Global.CloneArray(Value);
						TagID = 0;
					}
				}
				else
				{
					result = SBUtils.__Global.CloneArray(Value);
					TagID = 0;
				}
			}
			finally
			{
				object containerObj = container;
				SBUtils.__Global.FreeAndNil(ref containerObj);
				container = (TElASN1ConstrainedTag)containerObj;
			}
			return result;
		}
		
		/// <summary>
		/// Maps a tag number to the text form that GetTagByDisplayName accepts.
		/// </summary>
		public static string GetTagDisplayName(int TagID)
		{
			string result;
			switch (TagID)
			{
				case SB_ASN1_BOOLEAN:
					
					result = "BOOLEAN";
					break;

				case SB_ASN1_INTEGER:
					
					result = "INTEGER";
					break;

				case SB_ASN1_BITSTRING:
					
					result = "BIT STRING";
					break;

				case SB_ASN1_OCTETSTRING:
					
					result = "OCTET STRING";
					break;

				case SB_ASN1_NULL:
					
					result = "NULL";
					break;

				case SB_ASN1_OBJECT:
					
					result = "OBJECT";
					break;

				case SB_ASN1_REAL:
					
					result = "REAL";
					break;

				case SB_ASN1_ENUMERATED:
					
					result = "ENUMERATED";
					break;

				case SB_ASN1_UTF8STRING:
					
					result = "UTF8STRING";
					break;

				case SB_ASN1_NUMERICSTR:
					
					result = "NUMERICSTRING";
					break;

				case SB_ASN1_PRINTABLESTRING:
					
					result = "PRINTABLESTRING";
					break;

				case SB_ASN1_T61STRING:
					
					result = "T61STRING";
					break;

				case SB_ASN1_VIDEOTEXSTRING:
					
					result = "VIDEOTEXSTRING";
					break;

				case SB_ASN1_IA5STRING:
					
					result = "IA5STRING";
					break;

				case SB_ASN1_UTCTIME:
					
					result = "UTCTIME";
					break;

				case SB_ASN1_GENERALIZEDTIME:
					
					result = "GENERALIZEDTIME";
					break;

				case SB_ASN1_GRAPHICSTRING:
					
					result = "GRAPHICSTRING";
					break;

				case SB_ASN1_VISIBLESTRING:
					
					result = "VISIBLESTRING";
					break;

				case SB_ASN1_GENERALSTRING:
					
					result = "GENERALSTRING";
					break;

				case SB_ASN1_UNIVERSALSTRING:
					
					result = "UNIVERSALSTRING";
					break;

				case SB_ASN1_BMPSTRING:
					
					result = "BMPSTRING";
					break;

				case SB_ASN1_SEQUENCE:
					
					result = "SEQUENCE";
					break;

				case SB_ASN1_SET:
					
					result = "SET";
					break;

				// The primitive and constructed forms of each context tag get the same name, so
				// the name does not tell them apart.
				case SB_ASN1_A0_PRIMITIVE:
					
				case SB_ASN1_A0:
					
					result = "cont [ 0 ]";
					break;

				case SB_ASN1_A1_PRIMITIVE:
					
				case SB_ASN1_A1:
					
					result = "cont [ 1 ]";
					break;

				case SB_ASN1_A2_PRIMITIVE:
					
				case SB_ASN1_A2:
					
					result = "cont [ 2 ]";
					break;

				case SB_ASN1_A3_PRIMITIVE:
					
				case SB_ASN1_A3:
					
					result = "cont [ 3 ]";
					break;

				case SB_ASN1_A4_PRIMITIVE:
					
				case SB_ASN1_A4:
					
					result = "cont [ 4 ]";
					break;

				case SB_ASN1_A5_PRIMITIVE:
					
				case SB_ASN1_A5:
					
					result = "cont [ 5 ]";
					break;

				case SB_ASN1_A6_PRIMITIVE:
					
				case SB_ASN1_A6:
					
					result = "cont [ 6 ]";
					break;

				case SB_ASN1_A7_PRIMITIVE:
					
				case SB_ASN1_A7:
					
					result = "cont [ 7 ]";
					break;

				case SB_ASN1_A8_PRIMITIVE:
					
				case SB_ASN1_A8:
					
					result = "cont [ 8 ]";
					break;

				case SB_ASN1_A9_PRIMITIVE:
					
				case SB_ASN1_A9:
					
					result = "cont [ 9 ]";
					break;

				// -1 is shown as "*"; GetTagByDisplayName returns -1 for any name it does not
				// know.
				case -1:
					
					result = "*";
					break;

				// Other numbers are formatted as bracketed two-digit hex through IntToHex.
				// GetTagByDisplayName has no branch for that form and maps it to -1.
				default:
					
					result = "[" + SBUtils.__Global.IntToHex(TagID, 2) + "]";
					break;

			}
			return result;
		}
		
		/// <summary>
		/// Inverse of GetTagDisplayName, matched by StringEquals in a fixed order. "cont [ n ]"
		/// always maps to the constructed form, so 128 maps to a name and back to 160, and 20 maps
		/// back to 20. Any unmatched name, including "*", gives -1.
		/// </summary>
		public static int GetTagByDisplayName(string Name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(Name, "BOOLEAN"))
				result = SB_ASN1_BOOLEAN;
			else if (SBStrUtils.__Global.StringEquals(Name, "INTEGER"))
				result = SB_ASN1_INTEGER;
			else if (SBStrUtils.__Global.StringEquals(Name, "BIT STRING"))
				result = SB_ASN1_BITSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "OCTET STRING"))
				result = SB_ASN1_OCTETSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "NULL"))
				result = SB_ASN1_NULL;
			else if (SBStrUtils.__Global.StringEquals(Name, "OBJECT"))
				result = SB_ASN1_OBJECT;
			else if (SBStrUtils.__Global.StringEquals(Name, "REAL"))
				result = SB_ASN1_REAL;
			else if (SBStrUtils.__Global.StringEquals(Name, "ENUMERATED"))
				result = SB_ASN1_ENUMERATED;
			else if (SBStrUtils.__Global.StringEquals(Name, "UTF8STRING"))
				result = SB_ASN1_UTF8STRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "NUMERICSTRING"))
				result = SB_ASN1_NUMERICSTR;
			else if (SBStrUtils.__Global.StringEquals(Name, "PRINTABLESTRING"))
				result = SB_ASN1_PRINTABLESTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "T61STRING"))
				result = SB_ASN1_T61STRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "VIDEOTEXSTRING"))
				result = SB_ASN1_VIDEOTEXSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "IA5STRING"))
				result = SB_ASN1_IA5STRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "UTCTIME"))
				result = SB_ASN1_UTCTIME;
			else if (SBStrUtils.__Global.StringEquals(Name, "GENERALIZEDTIME"))
				result = SB_ASN1_GENERALIZEDTIME;
			else if (SBStrUtils.__Global.StringEquals(Name, "GRAPHICSTRING"))
				result = SB_ASN1_GRAPHICSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "VISIBLESTRING"))
				result = SB_ASN1_VISIBLESTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "GENERALSTRING"))
				result = SB_ASN1_GENERALSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "UNIVERSALSTRING"))
				result = SB_ASN1_UNIVERSALSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "BMPSTRING"))
				result = SB_ASN1_BMPSTRING;
			else if (SBStrUtils.__Global.StringEquals(Name, "SEQUENCE"))
				result = SB_ASN1_SEQUENCE;
			else if (SBStrUtils.__Global.StringEquals(Name, "SET"))
				result = SB_ASN1_SET;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 0 ]"))
				result = SB_ASN1_A0;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 1 ]"))
				result = SB_ASN1_A1;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 2 ]"))
				result = SB_ASN1_A2;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 3 ]"))
				result = SB_ASN1_A3;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 4 ]"))
				result = SB_ASN1_A4;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 5 ]"))
				result = SB_ASN1_A5;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 6 ]"))
				result = SB_ASN1_A6;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 7 ]"))
				result = SB_ASN1_A7;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 8 ]"))
				result = SB_ASN1_A8;
			else if (SBStrUtils.__Global.StringEquals(Name, "cont [ 9 ]"))
				result = SB_ASN1_A9;
			else
				result = -1;
			return result;
		}
		
		/// <summary>
		/// Returns the process-wide tag-info factory, creating and registering it on first use.
		/// </summary>
		public static TElASN1TagInfoFactory ASN1TagInfoFactory()
		{
			// This check runs without the lock, so calls after the first skip the locking.
			if (G_ASN1TagInfoFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					// Checked again under the lock so that two threads passing the first check
					// create and register only one instance.
					if (G_ASN1TagInfoFactory == null)
					{
						G_ASN1TagInfoFactory = new TElASN1TagInfoFactory();
						SBUtils.__Global.RegisterGlobalObject(G_ASN1TagInfoFactory, 121, null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			// Copies the field into a local before returning it.
			TElASN1TagInfoFactory factory = G_ASN1TagInfoFactory;
			return factory;
		}
		
	}
}
