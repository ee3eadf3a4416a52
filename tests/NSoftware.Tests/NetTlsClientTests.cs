using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace NSoftware.Tests
{
	// The TLS client's handshake pieces. Opening a connection is behind the licence check, so the
	// tests drive the ungated pieces: the ClientHello (read back, and answered by a .NET SslStream
	// server on 127.0.0.1), the server's ServerHello, Certificate and ServerKeyExchange as that
	// server sends them, the TLS 1.3 handshake keys (the server's first protected record opens),
	// and a ServerKeyExchange made by hand.
	public class NetTlsClientTests
	{
		private class Probe : SBSSLClient.TElSSLClient
		{
			public readonly MemoryStream Sent = new MemoryStream();
			public readonly List<int> Errors = new List<int>();
			public readonly MemoryStream Received = new MemoryStream();

			public Probe(short Versions, string Host)
			{
				this.Versions = Versions;
				FRemoteHost = Host;
				OnSend += (s, b) => Sent.Write(b, 0, b.Length);
				OnError += (s, code, fatal, remote) => Errors.Add(code);
				OnData += (s, b) => Received.Write(b, 0, b.Length);
			}

			public void SendHello()
			{
				TLS1Init();
				TLS1SendClientHello(false);
			}

			public void Handshake(byte[] Body)
			{
				TLS1ParseOnRecordLayer(Body, SBSSLCommon.TSSL3ContentType.ctHandshake, 0, 0);
			}

			public byte[] OpenTls13(byte[] Body, out SBSSLCommon.TSSL3ContentType Type)
			{
				Type = SBSSLCommon.TSSL3ContentType.ctApplicationData;
				return TLS13OpenRecord(Body, ref Type, 0);
			}

			public short NegotiatedVersion => FVersion;
			public SBSSLClient.TSSL3CipherSuite Suite => FTLS1CurrentCipherSuite;
			public byte[] ServerPoint => FECKey;
			public SBSSLClient.TSSL3State State => FTLS1State;
			public SBSSLCommon.TElServerSSLExtensions Peer => FPeerExtensions;

			public void PrepareKeyExchange(byte[] ClientRandom, byte[] ServerRandom, SBX509.TElX509Certificate Cert)
			{
				TLS1Init();
				FVersion = SBSSLConstants.__Global.sbTLS12;
				FTLS1ClientRandom = ClientRandom;
				FTLS1ServerRandom = ServerRandom;
				FTLS1CurrentCipherSuite.KeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA;
				FChain = new SBX509.TElX509CertificateChain(null);
				FChain.Add(Cert, true);
			}

			public void KeyExchange(byte[] Body)
			{
				TLS1ParseServerKeyExchange(Body);
			}

			public byte[] SendKeyExchange()
			{
				Sent.SetLength(0);
				TLS1SendClientKeyExchange();
				return Sent.ToArray();
			}

			// SSL 3.0: the suite the ServerHello named and the state reached.
			public void Ssl3Start(byte First, byte Second, SBSSLClient.TSSL3State State)
			{
				FVersion = SBSSLConstants.__Global.sbSSL3;
				SSL3GetCipherSuite(First, Second);
				FSSL3State = State;
			}

			// SSL 3.0 connection open: the server's write key, IV and MAC secret in force (the decryptor
			// is built while a secure handshake runs), sequence number 0.
			public void Ssl3Open(byte[] Key, byte[] IV, byte[] MacKey)
			{
				FSSL3ServerWriteKey = Key;
				FSSL3ServerWriteIV = IV;
				FSSL3TempServerWriteMACSecret = MacKey;
				FSecureHandshake = true;
				SSL3SetInputKeys();
				FSecureHandshake = false;
				FSSL3State = SBSSLClient.TSSL3State.st3EncryptedDataTransfer;
				FSSL3ServerSeqNum = 0;
			}

			public byte[] Ssl3ServerMac(byte[] Data, SBSSLCommon.TSSL3ContentType Type)
			{
				byte[] Mac = new byte[20];
				int Size = Mac.Length;
				SSL3CalculateMACData(Data, 0, Data.Length, Type, SBSSLClient.TSBRole.sServer, ref Mac, 0, ref Size);
				return Mac;
			}

			public void Ssl3Record(SBSSLCommon.TSSL3ContentType Type, byte[] Body)
			{
				SSL3ParseOnRecordLayer(Body, Body.Length, Type);
			}

			public SBSSLClient.TSSL3State Ssl3State => FSSL3State;

			public byte[] EcPremaster => FTLS1ECPreMasterSecret;
			public byte[] Transcript => SBUtils.__Global.CloneArray(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);

			// TLS 1.3 with TLS_AES_128_GCM_SHA256, the transcript so far, a client certificate and the server's schemes.
			public bool SendCertificateVerify(byte[] Transcript, SBX509.TElX509Certificate Cert, int[] Schemes)
			{
				TLS1Init();
				FVersion = SBSSLConstants.__Global.sbTLS13;
				for (int i = 0; i < SBSSLClient.__Global.TLS1Suites.Length; i++)
					if (SBSSLClient.__Global.TLS1SuitesFirsts[i] == 0x13 && SBSSLClient.__Global.TLS1SuitesSeconds[i] == 0x01)
						FTLS1CurrentCipherSuite = TLS1SuiteFromTable(i);
				FByteHandshakeBufferIndex = 0;
				SSL3AddToHash(Transcript, 0, Transcript.Length);
				FClientCertificates.Add(Cert, true);
				FTLS13RequestSigSchemes = Schemes;
				Sent.SetLength(0);
				return TLS13SendClientCertificateVerify();
			}
		}

		private static X509Certificate2 MakeServerCert()
		{
			using (RSA key = RSA.Create(2048))
			{
				var req = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using (X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
					return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
			}
		}

		// Records (type, body) the server sends after the client's hello, ChangeCipherSpec left out, until Done holds.
		private static List<(byte Type, byte[] Body)> ExchangeHello(byte[] Hello, SslProtocols Protocol, Func<List<(byte Type, byte[] Body)>, bool> Done)
		{
			X509Certificate2 cert = MakeServerCert();
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var records = new List<(byte Type, byte[] Body)>();
			try
			{
				Task server = Task.Run(async () =>
				{
					using (TcpClient conn = await listener.AcceptTcpClientAsync())
					using (SslStream ssl = new SslStream(conn.GetStream()))
					{
						try
						{
							await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
							{
								ServerCertificate = cert,
								EnabledSslProtocols = Protocol,
							});
						}
						catch (Exception)
						{
							// the client stops after reading the server's first flight
						}
					}
				});
				using (TcpClient client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
					NetworkStream s = client.GetStream();
					s.ReadTimeout = 10000;
					s.Write(Hello, 0, Hello.Length);
					byte[] buf = new byte[0];
					while (!Done(records))
					{
						byte[] chunk = new byte[16384];
						int n = s.Read(chunk, 0, chunk.Length);
						if (n <= 0)
							break;
						int old = buf.Length;
						Array.Resize(ref buf, old + n);
						Array.Copy(chunk, 0, buf, old, n);
						while (buf.Length >= 5 && buf.Length >= 5 + ((buf[3] << 8) | buf[4]) && !Done(records))
						{
							int len = (buf[3] << 8) | buf[4];
							byte[] body = new byte[len];
							Array.Copy(buf, 5, body, 0, len);
							if (buf[0] != 20)
								records.Add((buf[0], body));
							buf = buf.AsSpan(5 + len).ToArray();
						}
					}
				}
				server.Wait(10000);
			}
			finally
			{
				listener.Stop();
				cert.Dispose();
			}
			return records;
		}

		// The extensions of a ClientHello record: type -> data.
		private static Dictionary<int, byte[]> ReadClientHello(byte[] rec, out List<int> suites, out byte[] sessionId)
		{
			Assert.Equal(22, rec[0]);
			Assert.Equal(1, rec[5]);
			int hsLen = (rec[6] << 16) | (rec[7] << 8) | rec[8];
			Assert.Equal(rec.Length - 9, hsLen);
			int i = 9;
			Assert.Equal(3, rec[i]);
			Assert.Equal(3, rec[i + 1]);
			i += 2 + 32;
			sessionId = rec.AsSpan(i + 1, rec[i]).ToArray();
			i += 1 + rec[i];
			int sl = (rec[i] << 8) | rec[i + 1];
			suites = new List<int>();
			for (int k = 0; k < sl; k += 2)
				suites.Add((rec[i + 2 + k] << 8) | rec[i + 3 + k]);
			i += 2 + sl;
			Assert.Equal(new byte[] { 1, 0 }, rec.AsSpan(i, 2).ToArray());
			i += 2;
			int el = (rec[i] << 8) | rec[i + 1];
			i += 2;
			Assert.Equal(rec.Length, i + el);
			var exts = new Dictionary<int, byte[]>();
			while (i < rec.Length)
			{
				int t = (rec[i] << 8) | rec[i + 1], l = (rec[i + 2] << 8) | rec[i + 3];
				exts.Add(t, rec.AsSpan(i + 4, l).ToArray());
				i += 4 + l;
			}
			return exts;
		}

		// The handshake messages of handshake records (a message may span records).
		private static List<byte[]> SplitMessages(List<(byte Type, byte[] Body)> recs)
		{
			var data = new List<byte>();
			foreach (var r in recs)
				if (r.Type == 22)
					data.AddRange(r.Body);
			var msgs = new List<byte[]>();
			for (int i = 0; i + 4 <= data.Count;)
			{
				int len = (data[i + 1] << 16) | (data[i + 2] << 8) | data[i + 3];
				if (i + 4 + len > data.Count)
					break;
				msgs.Add(data.GetRange(i, 4 + len).ToArray());
				i += 4 + len;
			}
			return msgs;
		}

		[Fact]
		public void OpeningAConnectionStopsAtTheLicenceCheck()
		{
			var client = new SBSSLClient.TElSSLClient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Open());
		}

		[Fact]
		public void ClientHelloCarriesTheTls13ExtensionsAndKeyShares()
		{
			var probe = new Probe(48, "example.test");
			probe.SendHello();
			byte[] rec = probe.Sent.ToArray();
			var exts = ReadClientHello(rec, out List<int> suites, out byte[] sid);
			Assert.Equal(32, sid.Length);
			Assert.Contains(0x1301, suites);
			Assert.Contains(0xC02F, suites);
			Assert.DoesNotContain(0x0004, suites); // RC4 needs TLS 1.0/1.1, not enabled here
			// server_name: list, host_name(0), "example.test"
			byte[] host = System.Text.Encoding.ASCII.GetBytes("example.test");
			Assert.Equal(host, exts[0].AsSpan(5).ToArray());
			Assert.Equal(0, exts[0][2]);
			// supported_versions: 1.3 then 1.2
			Assert.Equal(new byte[] { 4, 3, 4, 3, 3 }, exts[43]);
			// key_share: x25519 (32 bytes) and secp256r1 (uncompressed point, 65 bytes)
			byte[] ks = exts[51];
			Assert.Equal(ks.Length - 2, (ks[0] << 8) | ks[1]);
			Assert.Equal(29, (ks[2] << 8) | ks[3]);
			Assert.Equal(32, (ks[4] << 8) | ks[5]);
			Assert.Equal(23, (ks[38] << 8) | ks[39]);
			Assert.Equal(65, (ks[40] << 8) | ks[41]);
			Assert.Equal(4, ks[42]);
			// supported_groups lead with x25519, secp256r1; signature_algorithms offer RSA-PSS
			Assert.Equal(new byte[] { 0, 29, 0, 23 }, exts[10].AsSpan(2, 4).ToArray());
			Assert.Equal(new byte[] { 8, 4 }, exts[13].AsSpan(2, 2).ToArray());
			Assert.Equal(new byte[] { 0 }, exts[0xFF01]);
		}

		[Fact]
		public void Tls13ServerHelloFromSslStreamGivesKeysThatOpenItsNextRecord()
		{
			var probe = new Probe(48, "localhost");
			probe.SendHello();
			var recs = ExchangeHello(probe.Sent.ToArray(), SslProtocols.Tls13, r => r.Count >= 2);
			Assert.Equal(2, recs.Count);
			Assert.Equal(22, recs[0].Type);
			Assert.Equal(2, recs[0].Body[0]);
			probe.Handshake(recs[0].Body);
			Assert.Empty(probe.Errors);
			Assert.Equal(SBSSLConstants.__Global.sbTLS13, probe.NegotiatedVersion);
			Assert.Equal(0x13, probe.Suite.First);
			// the server's EncryptedExtensions come protected by its handshake traffic key
			Assert.Equal(23, recs[1].Type);
			byte[] inner = probe.OpenTls13(recs[1].Body, out SBSSLCommon.TSSL3ContentType type);
			Assert.NotNull(inner);
			Assert.Equal(SBSSLCommon.TSSL3ContentType.ctHandshake, type);
			Assert.Equal(8, inner[0]);
			// a flipped bit fails the AEAD tag
			byte[] bad = (byte[])recs[1].Body.Clone();
			bad[3] ^= 1;
			Assert.Null(probe.OpenTls13(bad, out _));
		}

		[Fact]
		public void Tls12ServerFlightFromSslStreamParsesAndItsKeyExchangeSignatureVerifies()
		{
			var probe = new Probe(16, "localhost");
			probe.AutoValidateCertificates = false;
			probe.OnCertificateValidate += (object s, SBX509.TElX509Certificate c, ref SBX509.TSBCertificateValidity v, ref int r) => { v = SBX509.TSBCertificateValidity.cvOk; r = 0; };
			probe.SendHello();
			var recs = ExchangeHello(probe.Sent.ToArray(), SslProtocols.Tls12, r => SplitMessages(r).Exists(m => m[0] == 14));
			// ServerHello, Certificate and ServerKeyExchange; ServerHelloDone (it would start the client's flight) is left out
			var msgs = SplitMessages(recs);
			Assert.Equal(new byte[] { 2, 11, 12, 14 }, msgs.ConvertAll(m => m[0]).ToArray());
			probe.Handshake(msgs[0]);
			Assert.Equal(SBSSLConstants.__Global.sbTLS12, probe.NegotiatedVersion);
			Assert.Equal(SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA, probe.Suite.KeyExchangeAlgorithm);
			Assert.True(probe.Peer.RenegotiationInfo.Enabled);
			probe.Handshake(msgs[1]);
			Assert.Equal(SBSSLClient.TSSL3State.st3CertificateReceived, probe.State);
			probe.Handshake(msgs[2]);
			Assert.Empty(probe.Errors);
			Assert.Equal(SBSSLClient.TSSL3State.st3ServerKeyExchangeReceived, probe.State);
			Assert.True(probe.ServerPoint.Length == 32 || probe.ServerPoint[0] == 4);
		}

		[Fact]
		public void HandMadeServerKeyExchangeIsCheckedAgainstTheCertificateKey()
		{
			using (RSA key = RSA.Create(2048))
			{
				var req = new CertificateRequest("CN=ske", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using (X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)))
				{
					byte[] cr = new byte[32], sr = new byte[32];
					RandomNumberGenerator.Fill(cr);
					RandomNumberGenerator.Fill(sr);
					using (ECDiffieHellman ecdh = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256))
					{
						ECParameters p = ecdh.ExportParameters(false);
						var prm = new List<byte> { 3, 0, 23, 65, 4 };
						prm.AddRange(p.Q.X);
						prm.AddRange(p.Q.Y);
						byte[] signed = new byte[64 + prm.Count];
						cr.CopyTo(signed, 0);
						sr.CopyTo(signed, 32);
						prm.CopyTo(signed, 64);
						byte[] sig = key.SignData(signed, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
						var ske = new List<byte>(prm) { 4, 1, (byte)(sig.Length >> 8), (byte)sig.Length };
						ske.AddRange(sig);

						foreach (bool tamper in new[] { false, true })
						{
							var cert = new SBX509.TElX509Certificate(null);
							cert.LoadFromBuffer(c.RawData);
							var probe = new Probe(16, "");
							probe.PrepareKeyExchange(cr, sr, cert);
							byte[] body = ske.ToArray();
							if (tamper)
								body[10] ^= 0x40;
							probe.KeyExchange(body);
							if (tamper)
							{
								Assert.NotEmpty(probe.Errors);
								Assert.True(probe.ServerPoint == null || probe.ServerPoint.Length == 0);
							}
							else
							{
								Assert.Empty(probe.Errors);
								Assert.Equal(prm.GetRange(4, 65).ToArray(), probe.ServerPoint);
								// ClientKeyExchange (RFC 8422 5.7): the client's point; both sides reach the same premaster secret
								byte[] cke = probe.SendKeyExchange();
								Assert.Equal(new byte[] { 22, 16, 65, 4 }, new[] { cke[0], cke[5], cke[9], cke[10] });
								var clientPub = new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = cke.AsSpan(11, 32).ToArray(), Y = cke.AsSpan(43, 32).ToArray() } };
								using (ECDiffieHellman peer = ECDiffieHellman.Create(clientPub))
									Assert.Equal(ecdh.DeriveRawSecretAgreement(peer.PublicKey), probe.EcPremaster);
							}
						}
					}
				}
			}
		}
			[Fact]
		public void Tls13ClientCertificateVerifyNeedsASchemeThatFitsTheKey()
		{
			using (RSA key = RSA.Create(2048))
			{
				var req = new CertificateRequest("CN=client", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using (X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)))
				{
					var cert = new SBX509.TElX509Certificate(null);
					cert.LoadFromBuffer(c.RawData);
					Assert.Equal(0, cert.LoadKeyFromBufferPKCS8(key.ExportPkcs8PrivateKey(), ""));
					var probe = new Probe(32, "");
					// the server lists only ECDSA and PKCS#1 v1.5 (not allowed in TLS 1.3): nothing is sent
					Assert.False(probe.SendCertificateVerify(new byte[40], cert, new[] { 0x0403, 0x0401 }));
					Assert.Equal(0, probe.Sent.Length);
				}
			}
		}
			[Fact]
		public void HelloRetryRequestBringsASecondClientHelloWithTheAskedShare()
		{
			var probe = new Probe(48, "example.test");
			probe.SendHello();
			byte[] ch1 = probe.Sent.ToArray();
			ReadClientHello(ch1, out _, out byte[] sid);
			probe.Sent.SetLength(0);
			// HelloRetryRequest (RFC 8446 4.1.4): the special random, TLS_AES_128_GCM_SHA256, supported_versions 1.3, key_share secp384r1
			// (offered in supported_groups; asking for secp256r1, already shared, would be illegal)
			var hrr = new List<byte> { 2, 0, 0, 0, 3, 3 };
			hrr.AddRange(new byte[] {
				0xCF, 0x21, 0xAD, 0x74, 0xE5, 0x9A, 0x61, 0x11, 0xBE, 0x1D, 0x8C, 0x02, 0x1E, 0x65, 0xB8, 0x91,
				0xC2, 0xA2, 0x11, 0x16, 0x7A, 0xBB, 0x8C, 0x5E, 0x07, 0x9E, 0x09, 0xE2, 0xC8, 0xA8, 0x33, 0x9C });
			hrr.Add((byte)sid.Length);
			hrr.AddRange(sid);
			hrr.AddRange(new byte[] { 0x13, 0x01, 0, 0, 12, 0, 43, 0, 2, 3, 4, 0, 51, 0, 2, 0, 24 });
			int len = hrr.Count - 4;
			hrr[2] = (byte)(len >> 8);
			hrr[3] = (byte)len;
			probe.Handshake(hrr.ToArray());
			Assert.Empty(probe.Errors);
			byte[] ch2 = probe.Sent.ToArray();
			var exts = ReadClientHello(ch2, out _, out byte[] sid2);
			Assert.Equal(sid, sid2);
			Assert.Equal(ch1.AsSpan(11, 32).ToArray(), ch2.AsSpan(11, 32).ToArray()); // same random
			byte[] ks = exts[51];
			Assert.Equal(2 + 4 + 97, ks.Length);
			Assert.Equal(24, (ks[2] << 8) | ks[3]);
			// transcript: message_hash(ClientHello1), the HelloRetryRequest, ClientHello2
			byte[] t = probe.Transcript;
			Assert.Equal(new byte[] { 254, 0, 0, 32 }, t.AsSpan(0, 4).ToArray());
			Assert.Equal(SHA256.HashData(ch1.AsSpan(5)), t.AsSpan(4, 32).ToArray());
			Assert.Equal(hrr.ToArray(), t.AsSpan(36, hrr.Count).ToArray());
			Assert.Equal(ch2.AsSpan(5).ToArray(), t.AsSpan(36 + hrr.Count).ToArray());
			// a second HelloRetryRequest is refused
			probe.Handshake(hrr.ToArray());
			Assert.NotEmpty(probe.Errors);
		}

		[Fact]
		public void Ssl3RecordsAreDecryptedOnlyOnceTheServerKeysAreInForce()
		{
			var probe = new Probe(SBSSLConstants.__Global.sbSSL3, "localhost");
			probe.AutoValidateCertificates = false;
			probe.OnCertificateValidate += (object s, SBX509.TElX509Certificate c, ref SBX509.TSBCertificateValidity v, ref int r) => { v = SBX509.TSBCertificateValidity.cvOk; r = 0; };
			// The server's Certificate right after its ServerHello (TLS_RSA_WITH_AES_128_CBC_SHA) is plaintext.
			probe.Ssl3Start(0x00, 0x2F, SBSSLClient.TSSL3State.st3ServerHelloReceived);
			byte[] der;
			using (X509Certificate2 cert = MakeServerCert())
				der = cert.RawData;
			int n = der.Length;
			byte[] msg = new byte[10 + n];
			new byte[] { 11, 0, (byte)((n + 6) >> 8), (byte)(n + 6), 0, (byte)((n + 3) >> 8), (byte)(n + 3), 0, (byte)(n >> 8), (byte)n }.CopyTo(msg, 0);
			der.CopyTo(msg, 10);
			probe.Ssl3Record(SBSSLCommon.TSSL3ContentType.ctHandshake, msg);
			Assert.Empty(probe.Errors);
			Assert.Equal(SBSSLClient.TSSL3State.st3CertificateReceived, probe.Ssl3State);
			// So is its ChangeCipherSpec after the client's Finished.
			probe.Ssl3Start(0x00, 0x2F, SBSSLClient.TSSL3State.st3FinishedSent);
			probe.Ssl3Record(SBSSLCommon.TSSL3ContentType.ctChangeCipherSpec, new byte[] { 1 });
			Assert.Empty(probe.Errors);
			Assert.Equal(SBSSLClient.TSSL3State.st3ServerChangeCipherSpecReceived, probe.Ssl3State);

			// Application data once the connection is open: AES-CBC over the data, its MAC and the padding.
			byte[] key = new byte[16], iv = new byte[16], macKey = new byte[20];
			RandomNumberGenerator.Fill(key);
			RandomNumberGenerator.Fill(iv);
			RandomNumberGenerator.Fill(macKey);
			probe.Ssl3Open(key, iv, macKey);
			byte[] data = System.Text.Encoding.ASCII.GetBytes("hello");
			byte[] plain = new byte[32];
			data.CopyTo(plain, 0);
			probe.Ssl3ServerMac(data, SBSSLCommon.TSSL3ContentType.ctApplicationData).CopyTo(plain, 5);
			plain[31] = 6;
			byte[] record;
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				record = aes.EncryptCbc(plain, iv, PaddingMode.None);
			}
			probe.Ssl3Record(SBSSLCommon.TSSL3ContentType.ctApplicationData, record);
			Assert.Empty(probe.Errors);
			Assert.Equal(data, probe.Received.ToArray());
		}
	}
}
