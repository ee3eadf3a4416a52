using System;
using Xunit;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPMessage;
using SBKMIPMessageEncoding;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBKMIPMessageJSONEncoding;
using SBKMIPMessageXMLEncoding;
using C = SBKMIPConstants.__Global;
using G = SBKMIPEncodingCommon.__Global;

namespace NSoftware.Tests
{
	public class KmipStorageTests
	{
		static byte[] EncodeCreateRequest()
		{
			TElKMIPRequestMessage msg = new TElKMIPRequestMessage(1, 2);
			int i = msg.AddBatchItem(C.SB_KMIP_OPERATION_CREATE);
			TElKMIPCreateRequest create = (TElKMIPCreateRequest)msg[i];
			create.ObjectType = C.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY;
			create.TemplateAttribute.AddCryptographicAlgorithm(3); // AES
			create.TemplateAttribute.AddCryptographicLength(256);
			create.TemplateAttribute.AddCryptographicUsageMask(0x0C); // Encrypt | Decrypt
			create.TemplateAttribute.AddName("key-1", C.SB_KMIP_NAME_TYPE_TEXT);
			TElKMIPNode node = new TElKMIPNode();
			msg.SaveToNode(node);
			byte[] bytes = null;
			new TElKMIPTTLVEncoder().Encode(node, ref bytes);
			return bytes;
		}

		static TElKMIPRequestMessage Parse(byte[] bytes, bool liberal)
		{
			TElKMIPNode node = new TElKMIPNode();
			new TElKMIPTTLVEncoder().Decode(bytes, node);
			TElKMIPRequestMessage msg = new TElKMIPRequestMessage();
			msg.LoadFromNode(node, liberal);
			return msg;
		}

		[Fact]
		public void CreateRequestWithTemplateAttributesRoundTripsThroughTtlv()
		{
			byte[] bytes = EncodeCreateRequest();
			Assert.Equal(new byte[] { 0x42, 0x00, 0x78, 0x01 }, bytes[0..4]);

			TElKMIPRequestMessage back = Parse(bytes, false);
			Assert.Equal(C.SB_KMIP_LOAD_RESULT_SUCCESS, back.LoadResult);
			Assert.Equal(1, back.ProtocolVersion.Major);
			Assert.Equal(2, back.ProtocolVersion.Minor);
			Assert.Equal(1, back.BatchCount);
			TElKMIPCreateRequest create = Assert.IsType<TElKMIPCreateRequest>(back[0]);
			Assert.Equal(C.SB_KMIP_OPERATION_CREATE, create.Operation);
			Assert.Equal(C.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY, create.ObjectType);
			TElKMIPTemplateAttribute t = create.TemplateAttribute;
			Assert.Equal(3, ((TElKMIPCryptographicAlgorithmAttribute)t.GetItemByName("Cryptographic Algorithm")).Value);
			Assert.Equal(256, ((TElKMIPCryptographicLengthAttribute)t.GetItemByName("Cryptographic Length")).Value);
			Assert.Equal(0x0C, ((TElKMIPCryptographicUsageMaskAttribute)t.GetItemByName("Cryptographic Usage Mask")).Value);
			Assert.Equal("key-1", ((TElKMIPNameAttribute)t.GetItemByName("Name")).NameValue);
		}

		[Fact]
		public void ParsingErrorIsRecordedInLiberalModeAndRaisedInStrictMode()
		{
			// Give the Create payload an Object Type outside the enumeration (byte 0x2F after the tag
			// 42 00 57, type 05, length 4 and three zero bytes).
			byte[] bytes = EncodeCreateRequest();
			int at = IndexOf(bytes, new byte[] { 0x42, 0x00, 0x57, 0x05, 0, 0, 0, 4, 0, 0, 0 });
			Assert.True(at > 0);
			bytes[at + 11] = 0x2F;

			TElKMIPRequestMessage liberal = Parse(bytes, true);
			TElKMIPCreateRequest create = (TElKMIPCreateRequest)liberal[0];
			Assert.Equal(C.SB_KMIP_LOAD_RESULT_UNKNOWN_ENUM, create.LoadResult);
			Assert.Equal("Unknown Object Type", create.LoadErrorMessage);
			Assert.Equal(0x2F, create.ObjectType);

			EElKMIPError e = Assert.Throws<EElKMIPError>(() => Parse(bytes, false));
			Assert.Equal(C.SB_KMIP_LOAD_RESULT_UNKNOWN_ENUM, e.ErrorCode);
		}

		[Fact]
		public void TextEncodingsWriteEnumsAndMasksByNameAndReadThemBack()
		{
			byte[] ttlv = EncodeCreateRequest();
			TElKMIPNode node = new TElKMIPNode();
			new TElKMIPTTLVEncoder().Decode(ttlv, node);

			TElKMIPJSONEncoder json = new TElKMIPJSONEncoder();
			json.EnumsAsText = true;
			json.MasksAsText = true;
			json.TagsAsText = true;
			byte[] text = null;
			json.Encode(node, ref text);
			string s = System.Text.Encoding.UTF8.GetString(text);
			Assert.Contains("\"SymmetricKey\"", s);   // Object Type enumeration by name
			Assert.Contains("Encrypt|Decrypt", s);      // usage mask 0x0C by bit names
			Assert.Contains("\"Create\"", s);         // Operation
			TElKMIPNode fromJson = new TElKMIPNode();
			json.Decode(text, fromJson);
			byte[] again = null;
			new TElKMIPTTLVEncoder().Encode(fromJson, ref again);
			Assert.Equal(ttlv, again);

			TElKMIPXMLEncoder xml = new TElKMIPXMLEncoder();
			byte[] xtext = null;
			xml.Encode(node, ref xtext);
			TElKMIPNode fromXml = new TElKMIPNode();
			xml.Decode(xtext, fromXml);
			again = null;
			new TElKMIPTTLVEncoder().Encode(fromXml, ref again);
			Assert.Equal(ttlv, again);

			Assert.Equal(C.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY, G.GetEnumValue(G.SB_KMIP_TAG_OBJECT_TYPE, "symmetric key", true, true));
			Assert.Throws<EElKMIPError>(() => G.GetEnumValue(G.SB_KMIP_TAG_OBJECT_TYPE, "symmetric key", false, true));
			Assert.Throws<EElKMIPError>(() => G.GetMaskValue(G.SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK, "Encrypt|Fly", "|"));
		}

		[Fact]
		public void LongIntegersKeepTheirHighBitsThroughJson()
		{
			foreach (bool hex in new[] { false, true })
			{
				TElKMIPNode node = new TElKMIPNode(G.SB_KMIP_TAG_USAGE_LIMITS_TOTAL, (int)TKMIPDataType.dtLongInteger, 0x100000005L);
				TElKMIPJSONEncoder json = new TElKMIPJSONEncoder();
				json.ValuesAsHex = hex;
				byte[] text = null;
				json.Encode(node, ref text);
				TElKMIPNode back = new TElKMIPNode();
				json.Decode(text, back);
				Assert.Equal(0x100000005L, back.ValueAsInt64);
			}
		}

		[Fact]
		public void FtpReplyTextIsLookedUpByCommandThenByCode()
		{
			SBFTPSServer.TElFTPSServerMessageTable t = new SBFTPSServer.TElFTPSServerMessageTable();
			t.SetDefaults();
			Assert.Equal("Entering Passive Mode (%address%)", t.GetMessage(227, "pasv"));
			Assert.Equal("Restarting at %pos%", t.GetMessage(350, "REST"));
			Assert.Equal("Requested file action pending further information", t.GetMessage(350, "RNFR"));
			Assert.Equal("", t.GetMessage(214, "HELP USER")); // no topic text: the server falls back to HELP
			Assert.StartsWith("Recognized commands:", t.GetMessage(214, "HELP"));
			Assert.Equal("", t.GetMessage(299, ""));

			t.SetMessage(214, "USER <name>", "HELP USER");
			t.SetMessage(550, "No such file");
			Assert.Equal("USER <name>", t.GetMessage(214, "help user"));
			Assert.Equal("No such file", t.GetMessage(550, "DELE"));
		}

		static int IndexOf(byte[] hay, byte[] needle)
		{
			for (int i = 0; i + needle.Length <= hay.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && hay[i + j] == needle[j]) j++;
				if (j == needle.Length) return i;
			}
			return -1;
		}
	}
}
