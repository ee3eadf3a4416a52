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

		// Reaches the engine's protected key derivation the way the client and server do.
		private sealed class PrfProbe : SBSSLCommon.TElSSLClass
		{
			public byte[] Prf(short version, byte[] secret, string label, byte[] seed, int len)
			{
				FVersion = version;
				return TLS1PRF(secret, Encoding.ASCII.GetBytes(label), seed, len);
			}
		}

		private static byte[] Hex(string s)
		{
			return Convert.FromHexString(s);
		}

		[Fact]
		public void Tls1PrfMatchesKnownOutputsOfBothConstructions()
		{
			PrfProbe p = new PrfProbe();
			// TLS 1.2, P_SHA256: the test vector circulated on the IETF TLS list.
			byte[] out12 = p.Prf(SBSSLConstants.__Global.sbTLS12, Hex("9bbe436ba940f017b17652849a71db35"), "test label",
				Hex("a0ba9f936cda311827a6f796ffd5198c"), 100);
			Assert.Equal("e3f229ba727be17b8d122620557cd453c2aab21d07c3d495329b52d4e61edb5a6b301791e90d35c9c9a46b4e14baf9af"
				+ "0fa022f7077def17abfd3797c0564bab4fbc91666e9def9b97fce34f796789baa48082d122ee42c5a72e5a5110fff70187347b66",
				Convert.ToHexString(out12).ToLowerInvariant());
			// TLS 1.0: P_MD5 over the first half XOR P_SHA1 over the second; 23 secret bytes share the middle one.
			byte[] secret = new byte[23];
			for (int i = 0; i < secret.Length; i++) secret[i] = (byte)(i + 1);
			byte[] seed = new byte[32];
			for (int i = 0; i < seed.Length; i++) seed[i] = (byte)(0x40 + i);
			byte[] out10 = p.Prf(SBSSLConstants.__Global.sbTLS1, secret, "key expansion", seed, 50);
			Assert.Equal("49ca081b7b9c0c16b75a8f22b3ebc93ef8d64fd1b114c9de75ae54c87ab5b25225c32300696c6e5ca350e18bf8d348601ea4",
				Convert.ToHexString(out10).ToLowerInvariant());
		}

		[Fact]
		public void AlertDescriptionsRoundTripThroughTheirWireBytes()
		{
			foreach (SBSSLCommon.TSBAlertDescription a in Enum.GetValues(typeof(SBSSLCommon.TSBAlertDescription)))
			{
				byte code = SBSSLCommon.__Global.ConvertAlertDescriptionToSSLError(a);
				if (a == SBSSLCommon.TSBAlertDescription.adNoSharedCipher)
					Assert.Equal(40, code); // no code of its own: handshake_failure
				else
					Assert.Equal(a, SBSSLCommon.__Global.ConvertSSLError(code));
			}
		}

		[Fact]
		public void CipherSuiteTablesStayParallelAndDistinct()
		{
			int n = SBSSLCommon.__Global.TLS1Suites.Length;
			Assert.Equal(n, SBSSLCommon.__Global.TLS1SuitesFirsts.Length);
			Assert.Equal(n, SBSSLCommon.__Global.TLS1SuitesSeconds.Length);
			Assert.Equal(n, SBSSLCommon.__Global.TLS1SuitesEncryptions.Length);
			Assert.Equal(n, SBSSLCommon.__Global.TLS1SuitesExchanges.Length);
			Assert.Equal(n, SBSSLCommon.__Global.TLS1SuitesIVSizes.Length);
			Assert.Equal(n, SBSSLCommon.__Global.TLS1SuitesHashSizes.Length);
			System.Collections.Generic.HashSet<int> codes = new System.Collections.Generic.HashSet<int>();
			System.Collections.Generic.HashSet<short> indexes = new System.Collections.Generic.HashSet<short>();
			for (int i = 0; i < n; i++)
			{
				Assert.True(codes.Add((SBSSLCommon.__Global.TLS1SuitesFirsts[i] << 8) | SBSSLCommon.__Global.TLS1SuitesSeconds[i]));
				Assert.True(indexes.Add(SBSSLCommon.__Global.TLS1Suites[i]));
				if (SBSSLCommon.__Global.TLS1SuitesFirsts[i] == 0x13) // TLS 1.3: no key exchange in the suite, 12-byte IV
				{
					Assert.Equal(SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL, SBSSLCommon.__Global.TLS1SuitesExchanges[i]);
					Assert.Equal(12, SBSSLCommon.__Global.TLS1SuitesIVSizes[i]);
				}
			}
			// TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 is C0 2F: AEAD, so no record MAC, 4-byte implicit salt
			int k = Array.IndexOf(SBSSLCommon.__Global.TLS1Suites, SBSSLConstants.__Global.SB_SUITE_ECDHE_RSA_AES128_GCM_SHA256);
			Assert.Equal(0xC0, SBSSLCommon.__Global.TLS1SuitesFirsts[k]);
			Assert.Equal(0x2F, SBSSLCommon.__Global.TLS1SuitesSeconds[k]);
			Assert.Equal(0, SBSSLCommon.__Global.TLS1SuitesHashSizes[k]);
			Assert.Equal(4, SBSSLCommon.__Global.TLS1SuitesIVSizes[k]);
		}

		[Fact]
		public void SslExtensionsKeepTheirSettingsWhenCopiedOrFilled()
		{
			SBSSLCommon.TElCustomSSLExtensions Source = new SBSSLCommon.TElCustomSSLExtensions();
			Source.ECCurves.SetCurves(24, true);
			SBSSLCommon.TElCustomSSLExtensions Copy = new SBSSLCommon.TElCustomSSLExtensions();
			Copy.Assign(Source);
			Assert.True(Copy.ECCurves.IsCurveEnabled(24));

			// RFC 5077 3.2: the extension body is the ticket itself, with no length in front.
			SBSSLCommon.TElSessionTicketSSLExtension Ticket = new SBSSLCommon.TElSessionTicketSSLExtension();
			Ticket.Ticket = new byte[] { 1, 2, 3 };
			Assert.Equal(new byte[] { 1, 2, 3 }, Ticket.ExtensionData);

			SBSSLCommon.TElCustomSSLExtension Raw = new SBSSLCommon.TElCustomSSLExtension();
			Raw.ExtensionType = 0xFE01;
			Raw.ExtensionData = new byte[] { 5 };
			Assert.Equal(0xFE01, Raw.ExtensionType);
		}

		// A WebSocket endpoint fed with raw frames; nothing is sent.
		private sealed class WsProbe : SBWebSocketCommon.TElWebSocketBase
		{
			protected override void IntDoSend(byte[] Buffer) { }
			protected override void IntCloseControl(bool Silent) { }
			public void Feed(byte[] Frames) { FBuffer = Frames; AnalyzeBuffer(); }
		}

		// Appends its tag byte when encoding and takes it off again when decoding.
		private sealed class TagExtension : SBWebSocketCommon.TElWebSocketExtension
		{
			private readonly byte Tag;
			public TagExtension(int Priority, byte Tag) { this.Priority = Priority; this.Tag = Tag; }
			protected override string GetName() { return "x-tag" + Tag; }
			public override SBWebSocketCommon.TElWebSocketMessage Encode(SBWebSocketCommon.TElWebSocketMessage Msg)
			{
				SBWebSocketCommon.TElWebSocketMessage R = Msg.Clone();
				R.PayloadData = SBUtils.__Global.SBConcatArrays(Msg.PayloadData, new byte[] { Tag });
				return R;
			}
			public override SBWebSocketCommon.TElWebSocketMessage Decode(SBWebSocketCommon.TElWebSocketMessage Msg)
			{
				SBWebSocketCommon.TElWebSocketMessage R = Msg.Clone();
				if (Msg.PayloadData[Msg.PayloadData.Length - 1] == Tag)
					R.PayloadData = SBStrUtils.__Global.SBCopy(Msg.PayloadData, 0, Msg.PayloadData.Length - 1);
				return R;
			}
		}

		[Fact]
		public void WebSocketExtensionsAndSplitTextComeBackWhole()
		{
			SBWebSocketCommon.TElWebSocketExtensions Exts = new SBWebSocketCommon.TElWebSocketExtensions();
			Exts.Add(new TagExtension(1, 1));
			Exts.Add(new TagExtension(2, 2));
			SBWebSocketCommon.TElWebSocketMessage Msg = new SBWebSocketCommon.TElWebSocketMessage();
			Msg.PayloadData = Encoding.ASCII.GetBytes("ab");
			Assert.Equal("ab", Encoding.ASCII.GetString(Exts.Decode(Exts.Encode(Msg)).PayloadData));
			// the last extension is off, so the offer names only the first, with no separator left over
			Exts[1].Active = false;
			Assert.Equal("x-tag1", Exts.Name);

			// a text message in two fragments, the two bytes of the accented letter split between them
			WsProbe Ws = new WsProbe();
			StringBuilder Text = new StringBuilder();
			Ws.OnTextData += (s, t, Last) => Text.Append(t);
			Ws.Feed(new byte[] { 0x01, 0x02, (byte)'h', 0xC3, 0x80, 0x02, 0xA9, (byte)'!' });
			Assert.Equal("h\u00e9!", Text.ToString());
		}

		[Fact]
		public void ConnectionInfoDropsAuthenticatedPeersWhenReusedForAPlainConnection()
		{
			using (System.Security.Cryptography.RSA Rsa = System.Security.Cryptography.RSA.Create(2048))
			{
				byte[] Der = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=peer", Rsa,
					System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1)
					.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)).RawData;
				SBX509.TElX509Certificate Cert = new SBX509.TElX509Certificate(null);
				Cert.LoadFromBuffer(Der);
				SBCustomCertStorage.TElMemoryCertStorage Chain = new SBCustomCertStorage.TElMemoryCertStorage();
				Chain.Add(Cert, true);
				SBSSLCommon.TElSSLConnectionInfo Info = new SBSSLCommon.TElSSLConnectionInfo(null);
				Info.Initialize(32, 1, Chain, Chain, new byte[0], false);
				Assert.True(Info.ClientAuthenticated && Info.ServerAuthenticated);
				Info.InitializeNonSecure();
				Assert.False(Info.ClientAuthenticated || Info.ServerAuthenticated);
			}
		}

		[Fact]
		public void SocketClosesAfterAReceiveWaitTimedOut()
		{
			// The transports under the TLS client: a timed-out CanReceive leaves its receive
			// pending, and the graceful Close must wait for it instead of starting a second one.
			SBSocket.TElSocket listener = new SBSocket.TElSocket();
			SBSocket.TElSocket client = new SBSocket.TElSocket();
			SBSocket.TElSocket accepted = null;
			try
			{
				listener.ListenBinding.LocalIntfAddress = "127.0.0.1";
				listener.ListenBinding.Port = 0;
				Assert.Equal(0, listener.Bind());
				Assert.Equal(0, listener.Listen());
				client.Address = "127.0.0.1";
				client.Port = listener.BoundPort;
				Assert.Equal(0, client.Connect(5000));
				Assert.True(listener.CanAccept(5000));
				listener.Accept(5000, ref accepted);
				Assert.False(client.CanReceive(10));
				client.Close(false);
				Assert.Equal(SBSocket.TSBSocketState.ssUnconnected, client.State);
			}
			finally
			{
				if (accepted != null)
					accepted.Close(true);
				listener.Close(true);
			}
		}
	}
}
