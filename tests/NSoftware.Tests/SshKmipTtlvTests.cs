using System;
using Xunit;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPMessageEncoding;
using G = SBKMIPEncodingCommon.__Global;

namespace NSoftware.Tests
{
	public class SshKmipTtlvTests
	{
		static TElKMIPNode Sample()
		{
			TElKMIPNode root = new TElKMIPNode(G.SB_KMIP_TAG_REQUEST_MESSAGE);
			root.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR, (int)TKMIPDataType.dtInteger, 1));
			root.AddChildNode(new TElKMIPNode(G.SB_KMIP_TAG_USERNAME, (int)TKMIPDataType.dtTextString, "alice"));
			return root;
		}

		[Fact]
		public void TtlvEncodesPaddedItemsAndDecodesThemBack()
		{
			TElKMIPTTLVEncoder enc = new TElKMIPTTLVEncoder();
			byte[] msg = null;
			enc.Encode(Sample(), ref msg);
			Assert.Equal(new byte[] {
				0x42, 0x00, 0x78, 0x01, 0, 0, 0, 0x20,
				0x42, 0x00, 0x6A, 0x02, 0, 0, 0, 0x04, 0, 0, 0, 1, 0, 0, 0, 0,
				0x42, 0x00, 0x99, 0x07, 0, 0, 0, 0x05, (byte)'a', (byte)'l', (byte)'i', (byte)'c', (byte)'e', 0, 0, 0 }, msg);

			TElKMIPNode back = new TElKMIPNode();
			enc.Decode(msg, back);
			Assert.Equal("Request Message", G.TagNameByValue(back.TagName));
			Assert.Equal(2, back.ChildNodesCount);
			Assert.Equal(G.SB_KMIP_TAG_TYPE_INTEGER, back[0].TagType);
			Assert.Equal(1, back[0].ValueAsInteger);
			Assert.Equal("alice", back[1].ValueAsString);
		}

		[Fact]
		public void TtlvRejectsWrongLengths()
		{
			TElKMIPTTLVEncoder enc = new TElKMIPTTLVEncoder();
			byte[] msg = null;
			enc.Encode(Sample(), ref msg);
			byte[] trailing = new byte[msg.Length + 8];
			Array.Copy(msg, trailing, msg.Length);
			Assert.Throws<EElKMIPError>(() => enc.Decode(trailing, new TElKMIPNode()));
			byte[] longChild = (byte[])msg.Clone();
			longChild[31] = 0x40; // text item claims more than its parent holds
			Assert.Throws<EElKMIPError>(() => enc.Decode(longChild, new TElKMIPNode()));
		}

		[Fact]
		public void TagNamesResolveInSpacedAndCamelCaseForm()
		{
			Assert.Equal((byte[])G.SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR, G.TagValueByName("ProtocolVersionMajor"));
			Assert.Equal((byte[])G.SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR, G.TagValueByName("Protocol Version Major", false));
			Assert.Throws<EElKMIPError>(() => G.TagValueByName("Protocol Version Major"));
		}

		[Fact]
		public void PasswordCredentialTravelsThroughTtlv()
		{
			TElKMIPNode node = new TElKMIPNode();
			new SBKMIPCommon.TElKMIPPasswordCredential("alice", "s3cret").SaveToNode(node);
			TElKMIPTTLVEncoder enc = new TElKMIPTTLVEncoder();
			byte[] msg = null;
			enc.Encode(node, ref msg);
			TElKMIPNode back = new TElKMIPNode();
			enc.Decode(msg, back);
			Assert.Equal("Credential", G.TagNameByValue(back.TagName));
			Assert.Equal((int)TKMIPCredentialType.ctUsernameAndPassword, back[0].ValueAsInteger);

			SBKMIPCommon.TElKMIPPasswordCredential read = new SBKMIPCommon.TElKMIPPasswordCredential();
			read.LoadFromNode(back);
			TElKMIPNode again = new TElKMIPNode();
			read.SaveToNode(again);
			byte[] msg2 = null;
			enc.Encode(again, ref msg2);
			Assert.Equal(msg, msg2);

			Assert.Throws<EElKMIPError>(() => new SBKMIPCommon.TElKMIPPasswordCredential().SaveToNode(new TElKMIPNode()));
			back[0].ValueAsInteger = (int)TKMIPCredentialType.ctDevice;
			Assert.Throws<EElKMIPError>(() => new SBKMIPCommon.TElKMIPPasswordCredential().LoadFromNode(back));
		}

		[Fact]
		public void RequestWithSeveralAttestationTypesLoadsBack()
		{
			SBKMIPMessage.TElKMIPRequestMessage msg = new SBKMIPMessage.TElKMIPRequestMessage(1, 2);
			msg.AddAttestationType(1);
			msg.AddAttestationType(3);
			((SBKMIPOperations.TElKMIPGetRequest)msg[msg.AddBatchItem(SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET)]).UniqueIdentifier = "key-1";
			TElKMIPNode node = new TElKMIPNode();
			msg.SaveToNode(node);

			SBKMIPMessage.TElKMIPRequestMessage back = new SBKMIPMessage.TElKMIPRequestMessage();
			back.LoadFromNode(node, false);
			Assert.Equal(2, back.AttestationTypeCount);
			Assert.Equal(3, ((SBKMIPMessage.TElKMIPMessage)back)[1]);
			back.LoadFromNode(node, true);
			Assert.Equal(1, back.LoadResult);

			// The response header takes repeated attestation types the same way.
			SBKMIPMessage.TElKMIPResponseMessage resp = new SBKMIPMessage.TElKMIPResponseMessage(1, 2, new DateTime(2030, 1, 2));
			resp.AddAttestationType(1);
			resp.AddAttestationType(3);
			resp[resp.AddBatchItem(SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET, 1)].ResultReason = 1;
			node = new TElKMIPNode();
			resp.SaveToNode(node);
			SBKMIPMessage.TElKMIPResponseMessage respBack = new SBKMIPMessage.TElKMIPResponseMessage();
			respBack.LoadFromNode(node, false);
			Assert.Equal(2, respBack.AttestationTypeCount);
		}
	}
}
