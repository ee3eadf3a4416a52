using System;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// TLS-side units of the network chunk and what sits on them (SASL, WebSocket framing).
	public class NetTlsTests
	{
		[Fact]
		public void CramMd5AnswersTheRfc2195Challenge()
		{
			SBSASL.TElSASLClient c = SBSASL.__Global.CreateSASLClient("CRAM-MD5");
			c["UserName"] = "tim";
			c["Password"] = "tanstaaftanstaaf";
			byte[] resp;
			c.ProcessChallenge(null, out resp);
			c.ProcessChallenge(Encoding.ASCII.GetBytes("<1896.697170952@postoffice.reston.mci.net>"), out resp);
			Assert.Equal("tim b913a602c7eda7a495b4e6e7334d3890", Encoding.ASCII.GetString(resp));
			Assert.True(c.Complete);
		}

		[Fact]
		public void WebSocketFramesParseMaskedAnd16BitLengths()
		{
			// RFC 6455 5.7: a masked "Hello" from the client.
			byte[] masked = { 0x81, 0x85, 0x37, 0xfa, 0x21, 0x3d, 0x7f, 0x9f, 0x4d, 0x51, 0x58 };
			SBWebSocketCommon.TElWebSocketMessage m = new SBWebSocketCommon.TElWebSocketMessage();
			Assert.True(m.LoadFromBuffer(masked, 0, masked.Length));
			Assert.Equal("Hello", Encoding.ASCII.GetString(m.PayloadData));
			Assert.True(m.IsFinal);

			// 256 bytes of binary data: the length stands big-endian in two bytes after 126.
			byte[] big = new byte[4 + 256];
			big[0] = 0x82; big[1] = 0x7E; big[2] = 0x01; big[3] = 0x00;
			for (int i = 0; i < 256; i++)
				big[4 + i] = (byte)i;
			m = new SBWebSocketCommon.TElWebSocketMessage();
			Assert.True(m.LoadFromBuffer(big, 0, big.Length));
			Assert.Equal(256, m.PayloadLen);
			Assert.Equal(260, m.FullSize);
			Assert.Equal(255, m.PayloadData[255]);
			// One byte short of the announced payload: not a whole frame yet.
			Assert.False(new SBWebSocketCommon.TElWebSocketMessage().LoadFromBuffer(big, 0, big.Length - 1));
		}
	}
}
