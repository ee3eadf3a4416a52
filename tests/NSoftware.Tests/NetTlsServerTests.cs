using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace NSoftware.Tests
{
	// The TLS server engine: Open is behind the licence check; its record protection, key
	// derivation and ClientHello parsing are checked against .NET's own crypto and TLS client.
	public class NetTlsServerTests
	{
		// Reaches the engine's protected record layer and state.
		private sealed class Probe : SBSSLServer.TElSSLServer
		{
			public readonly System.Collections.Generic.List<byte[]> Sent = new System.Collections.Generic.List<byte[]>();

			public Probe(short Version, int SuiteCode, byte[] Master, byte[] ClientRandom, byte[] ServerRandom)
			{
				OnSend += (s, b) => Sent.Add(b);
				FVersion = Version;
				FSSLVersion.Major = 3;
				FSSLVersion.Minor = (byte)(Version == 16 || Version == 32 ? 3 : Version == 8 ? 2 : 1);
				FTLS1SecureParams.CipherSuite = TLS1GetCipherSuite(TLS1FindSuite(SuiteCode));
				if (Master != null)
				{
					FTLS1SecureParams.MasterSecret = Master;
					FTLS1SecureParams.ClientRandom = ClientRandom;
					FTLS1SecureParams.ServerRandom = ServerRandom;
					TLS1CalculateKeys();
				}
			}

			public void SendProtected(byte[] Data)
			{
				FTLS1OutputActive = true;
				SendBlock(Data, 0, Data.Length);
			}

			public byte[] Open(byte Type, byte[] Body, long Seq) { return TLS1OpenRecord(Type, Body, Seq, 0); }

			public void InstallTls13(byte[] ClientSecret, byte[] ServerSecret)
			{
				TLS13DeriveApplyEncryptionKeys(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, ClientSecret, ServerSecret, true, true);
			}

			public byte[] Finished(bool Client, byte[] Transcript)
			{
				FHandshakeBuffer = Transcript;
				return TLS1CalculateFinishedDigest(Client ? SBSSLServer.TSBEndPoint.epClient : SBSSLServer.TSBEndPoint.epServer);
			}

			public bool Tls13Open(byte[] Record, out int Type, out byte[] Plain)
			{
				byte[] Body = new byte[Record.Length - 5];
				Array.Copy(Record, 5, Body, 0, Body.Length);
				int T = 0, Len = 0;
				bool Ok = TLS13DecryptRecord(ref Body, 0, Body.Length, ref T, ref Len);
				Type = T;
				Plain = Ok ? Body.AsSpan(0, Len).ToArray() : null;
				return Ok;
			}

			public void SendTls13(byte[] Data) { TLS13SendEncrypted(23, Data, 0, Data.Length); }

			public void SetMaster(byte[] Master) { FTLS1SecureParams.MasterSecret = Master; }

			public static Hello Parse(byte[] Body)
			{
				TClientHelloInfo H = ParseClientHello(Body);
				return new Hello { ServerName = H.ServerName, LegacyVersion = H.LegacyVersion, Random = H.Random,
					SupportedVersions = H.SupportedVersions, CipherSuites = H.CipherSuites, KeyShareGroups = H.KeyShareGroups,
					KeyShares = H.KeyShares, SignatureSchemes = H.SignatureSchemes, NullCompression = H.NullCompression };
			}

			public static int FindSuite(int Code) { return TLS1FindSuite(Code); }

			// ServerHello of TLS 1.2 for a client that sent renegotiation_info and EMS
			public void SendTls12Hello(byte[] ServerRandom, byte[] SessionID)
			{
				FTLS1SecureParams.ServerRandom = ServerRandom;
				FTLS1SecureParams.SessionID = SessionID;
				TClientHelloInfo H = new TClientHelloInfo();
				H.RenegotiationInfo = true;
				H.ExtendedMasterSecret = true;
				TLS1SendServerHello(H);
			}

			// ServerHello of TLS 1.3 with the key share a server makes for x25519
			public byte[] SendTls13Hello(byte[] LegacySessionID)
			{
				FTLS1SecureParams.SessionID = LegacySessionID;
				SBSSLCommon.TElSSLKeyShareInfo Local = SBSSLCommon.__Global.SSLEnvironment().KeyShareProvider.GetNextKeyShare(29);
				FExtensions.SupportedVersions.Enabled = true;
				FExtensions.KeyShare.Share.NamedGroup = 29;
				FExtensions.KeyShare.Share.Share = Local.PublicValue;
				FExtensions.KeyShare.Enabled = true;
				TLS13SendServerHello();
				return Local.PublicValue;
			}

			public static bool Verify(byte[] CertDer, int Scheme, byte[] Data, byte[] Sig)
			{
				SBX509.TElX509Certificate C = new SBX509.TElX509Certificate(null);
				C.LoadFromBuffer(CertDer);
				return TLS13VerifySignature(C, Scheme, Data, Sig, 0, Sig.Length);
			}

			public byte[] SignTls13(byte[] CertDer, byte[] RsaKey, byte[] Data)
			{
				SBX509.TElX509Certificate C = new SBX509.TElX509Certificate(null);
				C.LoadFromBuffer(CertDer);
				C.LoadKeyFromBuffer(RsaKey);
				SBSSLServer.CertificateVerifyContext Ctx = new SBSSLServer.CertificateVerifyContext();
				Ctx.Server = this;
				Ctx.Cert = C;
				return SignCertificateVerifyData(ref Ctx, Data, 29697, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, 0, false);
			}

			public bool HasCertificateFor(byte[] CertDer, byte[] RsaKey, SBSSLCommon.TSBKeyExchangeAlgorithm KA, SBSSLCommon.TSBSignatureAlgorithm SA)
			{
				SBX509.TElX509Certificate C = new SBX509.TElX509Certificate(null);
				C.LoadFromBuffer(CertDer);
				C.LoadKeyFromBuffer(RsaKey);
				SBCustomCertStorage.TElMemoryCertStorage S = new SBCustomCertStorage.TElMemoryCertStorage();
				S.Add(C, true);
				CertStorage = S;
				return CheckForCertificatePresense(KA, SA, null);
			}

			public static bool VerifyTls12(byte[] CertDer, int Scheme, byte[] Data, byte[] Sig)
			{
				SBX509.TElX509Certificate C = new SBX509.TElX509Certificate(null);
				C.LoadFromBuffer(CertDer);
				return VerifySignatureScheme(C, Scheme, Data, Sig, 0, Sig.Length, true);
			}
		}

		private sealed class Hello
		{
			public string ServerName;
			public int LegacyVersion, SupportedVersions;
			public byte[] Random;
			public int[] CipherSuites, KeyShareGroups, SignatureSchemes;
			public byte[][] KeyShares;
			public bool NullCompression;
		}

		private static byte[] Bytes(int Len, int Seed)
		{
			byte[] B = new byte[Len];
			for (int i = 0; i < Len; i++)
				B[i] = (byte)(Seed + 7 * i);
			return B;
		}

		// RFC 5246 5 P_SHA256, written with .NET's HMAC: an independent key block.
		private static byte[] Prf(byte[] Secret, string Label, byte[] Seed, int Len)
		{
			byte[] LS = Concat(Encoding.ASCII.GetBytes(Label), Seed);
			byte[] Out = new byte[0];
			byte[] A = LS;
			while (Out.Length < Len)
			{
				A = HMACSHA256.HashData(Secret, A);
				Out = Concat(Out, HMACSHA256.HashData(Secret, Concat(A, LS)));
			}
			return Out.AsSpan(0, Len).ToArray();
		}

		private static byte[] Concat(params byte[][] Parts)
		{
			int N = 0;
			foreach (byte[] P in Parts) N += P.Length;
			byte[] R = new byte[N];
			int Pos = 0;
			foreach (byte[] P in Parts) { Buffer.BlockCopy(P, 0, R, Pos, P.Length); Pos += P.Length; }
			return R;
		}

		private static byte[] Seq(long N)
		{
			byte[] S = new byte[8];
			for (int i = 0; i < 8; i++) S[7 - i] = (byte)(N >> (8 * i));
			return S;
		}

		[Fact]
		public void OpenIsRefusedWithoutALicence()
		{
			SBSSLServer.TElSSLServer Server = new SBSSLServer.TElSSLServer();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Server.Open());
		}

		[Fact]
		public void Tls12GcmRecordsMatchDotNetInBothDirections()
		{
			byte[] Master = Bytes(48, 1), CR = Bytes(32, 2), SR = Bytes(32, 3);
			Probe P = new Probe(16, 0xC02F, Master, CR, SR); // ECDHE_RSA_WITH_AES_128_GCM_SHA256
			byte[] KB = Prf(Master, "key expansion", Concat(SR, CR), 2 * (16 + 4));
			byte[] CKey = KB.AsSpan(0, 16).ToArray(), SKey = KB.AsSpan(16, 16).ToArray();
			byte[] CIV = KB.AsSpan(32, 4).ToArray(), SIV = KB.AsSpan(36, 4).ToArray();

			// server -> client: explicit nonce = sequence number, AAD = seq|type|version|length
			byte[] Data = Encoding.ASCII.GetBytes("GET / from the server");
			P.SendProtected(Data);
			P.SendProtected(Data);
			Assert.Equal(2, P.Sent.Count);
			for (int n = 0; n < 2; n++)
			{
				byte[] Rec = P.Sent[n];
				Assert.Equal(new byte[] { 23, 3, 3 }, Rec.AsSpan(0, 3).ToArray());
				Assert.Equal(Rec.Length - 5, (Rec[3] << 8) | Rec[4]);
				Assert.Equal(Seq(n), Rec.AsSpan(5, 8).ToArray());
				byte[] Plain = new byte[Data.Length];
				using (AesGcm G = new AesGcm(SKey, 16))
					G.Decrypt(Concat(SIV, Seq(n)), Rec.AsSpan(13, Data.Length), Rec.AsSpan(13 + Data.Length, 16), Plain,
						Concat(Seq(n), new byte[] { 23, 3, 3, 0, (byte)Data.Length }));
				Assert.Equal(Data, Plain);
			}

			// client -> server, sealed by .NET, opened by the engine; a flipped bit is refused
			byte[] Msg = Encoding.ASCII.GetBytes("reply from the client");
			byte[] Ct = new byte[Msg.Length], Tag = new byte[16];
			using (AesGcm G = new AesGcm(CKey, 16))
				G.Encrypt(Concat(CIV, Seq(5)), Msg, Ct, Tag, Concat(Seq(5), new byte[] { 23, 3, 3, 0, (byte)Msg.Length }));
			byte[] Body = Concat(Seq(5), Ct, Tag);
			Assert.Equal(Msg, P.Open(23, Body, 5));
			Body[10] ^= 1;
			Assert.Null(P.Open(23, Body, 5));
		}

		[Fact]
		public void Tls12CbcRecordsCarryIvMacAndPaddingDotNetAccepts()
		{
			byte[] Master = Bytes(48, 11), CR = Bytes(32, 12), SR = Bytes(32, 13);
			Probe P = new Probe(16, 0x003C, Master, CR, SR); // RSA_WITH_AES_128_CBC_SHA256
			byte[] KB = Prf(Master, "key expansion", Concat(SR, CR), 2 * (32 + 16 + 16));
			byte[] CMac = KB.AsSpan(0, 32).ToArray(), SMac = KB.AsSpan(32, 32).ToArray();
			byte[] CKey = KB.AsSpan(64, 16).ToArray(), SKey = KB.AsSpan(80, 16).ToArray();

			byte[] Data = Bytes(37, 5);
			P.SendProtected(Data);
			byte[] Rec = P.Sent[0];
			byte[] Body = Rec.AsSpan(5).ToArray();
			Assert.Equal(0, Body.Length % 16);
			byte[] Plain;
			using (Aes A = Aes.Create())
			{
				A.Key = SKey;
				Plain = A.DecryptCbc(Body.AsSpan(16), Body.AsSpan(0, 16), PaddingMode.None);
			}
			int Pad = Plain[Plain.Length - 1];
			for (int i = Plain.Length - Pad - 1; i < Plain.Length; i++)
				Assert.Equal(Pad, Plain[i]);
			int Len = Plain.Length - Pad - 1 - 32;
			Assert.Equal(Data, Plain.AsSpan(0, Len).ToArray());
			byte[] Mac = HMACSHA256.HashData(SMac, Concat(Seq(0), new byte[] { 23, 3, 3, 0, (byte)Len }, Data));
			Assert.Equal(Mac, Plain.AsSpan(Len, 32).ToArray());

			// the client's record, built by .NET: explicit IV | data | MAC | padding
			byte[] Msg = Bytes(20, 9);
			byte[] CMacV = HMACSHA256.HashData(CMac, Concat(Seq(0), new byte[] { 23, 3, 3, 0, 20 }, Msg));
			byte[] Inner = Concat(Msg, CMacV, new byte[] { 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11 });
			byte[] IV = Bytes(16, 77), Enc;
			using (Aes A = Aes.Create())
			{
				A.Key = CKey;
				Enc = Concat(IV, A.EncryptCbc(Inner, IV, PaddingMode.None));
			}
			Assert.Equal(Msg, P.Open(23, Enc, 0));
			Enc[Enc.Length - 20] ^= 0x40;
			Assert.Null(P.Open(23, Enc, 0));
		}

		[Fact]
		public void Tls12FinishedIsThePrfOfTheTranscriptHash()
		{
			byte[] Master = Bytes(48, 21);
			Probe P = new Probe(16, 0xC02F, null, null, null);
			byte[] Transcript = Bytes(300, 4);
			P.SetMaster(Master);
			Assert.Equal(Prf(Master, "client finished", SHA256.HashData(Transcript), 12), P.Finished(true, Transcript));
			Assert.Equal(Prf(Master, "server finished", SHA256.HashData(Transcript), 12), P.Finished(false, Transcript));
		}

		// HKDF-Expand-Label (RFC 8446 7.1) with .NET's HKDF.
		private static byte[] ExpandLabel(byte[] Secret, string Label, int Len)
		{
			byte[] L = Encoding.ASCII.GetBytes("tls13 " + Label);
			byte[] Info = Concat(new byte[] { (byte)(Len >> 8), (byte)Len, (byte)L.Length }, L, new byte[] { 0 });
			return HKDF.Expand(HashAlgorithmName.SHA256, Secret, Len, Info);
		}

		[Fact]
		public void Tls13RecordsUseTheTrafficSecretKeysAndTheInnerContentType()
		{
			Probe P = new Probe(32, 0x1301, null, null, null); // TLS_AES_128_GCM_SHA256
			byte[] CS = Bytes(32, 31), SS = Bytes(32, 32);
			P.InstallTls13(CS, SS);

			byte[] Data = Encoding.ASCII.GetBytes("application data under TLS 1.3");
			P.SendTls13(Data);
			P.SendTls13(Data);
			byte[] Key = ExpandLabel(SS, "key", 16), IV = ExpandLabel(SS, "iv", 12);
			for (int n = 0; n < 2; n++)
			{
				byte[] Rec = P.Sent[n];
				Assert.Equal(new byte[] { 23, 3, 3 }, Rec.AsSpan(0, 3).ToArray());
				byte[] Nonce = (byte[])IV.Clone();
				Nonce[11] ^= (byte)n;
				byte[] Inner = new byte[Rec.Length - 5 - 16];
				using (AesGcm G = new AesGcm(Key, 16))
					G.Decrypt(Nonce, Rec.AsSpan(5, Inner.Length), Rec.AsSpan(5 + Inner.Length, 16), Inner, Rec.AsSpan(0, 5));
				Assert.Equal(Concat(Data, new byte[] { 23 }), Inner);
			}

			// the client's record: handshake content type inside, zero padding after it
			byte[] CKey = ExpandLabel(CS, "key", 16), CIV = ExpandLabel(CS, "iv", 12);
			byte[] Msg = Concat(Bytes(10, 3), new byte[] { 22, 0, 0, 0 });
			byte[] Hdr = { 23, 3, 3, 0, (byte)(Msg.Length + 16) };
			byte[] Ct = new byte[Msg.Length], Tag = new byte[16];
			using (AesGcm G = new AesGcm(CKey, 16))
				G.Encrypt(CIV, Msg, Ct, Tag, Hdr);
			int Type;
			byte[] Plain;
			Assert.True(P.Tls13Open(Concat(Hdr, Ct, Tag), out Type, out Plain));
			Assert.Equal(22, Type);
			Assert.Equal(Bytes(10, 3), Plain);
		}

		[Fact]
		public void CertificateVerifySignaturesOfDotNetKeysAreChecked()
		{
			byte[] Content = Bytes(130, 40);
			using (RSA Rsa = RSA.Create(2048))
			{
				X509Certificate2 C = new CertificateRequest("CN=client rsa", Rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
					.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
				byte[] Sig = Rsa.SignData(Content, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
				Assert.True(Probe.Verify(C.RawData, 0x0804, Content, Sig));
				Sig[7] ^= 1;
				Assert.False(Probe.Verify(C.RawData, 0x0804, Content, Sig));
				// the server's own RSA-PSS CertificateVerify signature, checked by .NET
				byte[] Own = new Probe(32, 0x1301, null, null, null).SignTls13(C.RawData, Rsa.ExportRSAPrivateKey(), Content);
				Assert.True(Rsa.VerifyData(Content, Own, HashAlgorithmName.SHA256, RSASignaturePadding.Pss));
				// PKCS#1 v1.5 schemes are refused in a TLS 1.3 CertificateVerify, taken in TLS 1.2
				byte[] V15 = Rsa.SignData(Content, HashAlgorithmName.SHA384, RSASignaturePadding.Pkcs1);
				Assert.False(Probe.Verify(C.RawData, 0x0501, Content, V15));
				Assert.True(Probe.VerifyTls12(C.RawData, 0x0501, Content, V15));
				Assert.False(Probe.VerifyTls12(C.RawData, 0x0401, Content, V15));
				// the RSA certificate is chosen for ECDHE_RSA suites, not for ECDHE_ECDSA ones
				Probe Q = new Probe(32, 0x1301, null, null, null);
				Assert.True(Q.HasCertificateFor(C.RawData, Rsa.ExportRSAPrivateKey(), SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA, SBSSLCommon.TSBSignatureAlgorithm.saRSA));
				Assert.False(Q.HasCertificateFor(C.RawData, Rsa.ExportRSAPrivateKey(), SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_ECDSA, SBSSLCommon.TSBSignatureAlgorithm.saECDSA));
			}
		}

		// The extensions of a ServerHello body (after version, random, session id, suite, compression).
		private static System.Collections.Generic.Dictionary<int, byte[]> HelloExtensions(byte[] Rec, out byte[] Random, out byte[] Sid, out int Suite)
		{
			Assert.Equal(22, Rec[0]);
			Assert.Equal(2, Rec[5]); // server_hello
			int Len = (Rec[6] << 16) | (Rec[7] << 8) | Rec[8];
			Assert.Equal(Rec.Length - 9, Len);
			Assert.Equal(new byte[] { 3, 3 }, Rec.AsSpan(9, 2).ToArray());
			Random = Rec.AsSpan(11, 32).ToArray();
			int P = 43;
			Sid = Rec.AsSpan(P + 1, Rec[P]).ToArray();
			P += 1 + Rec[P];
			Suite = (Rec[P] << 8) | Rec[P + 1];
			Assert.Equal(0, Rec[P + 2]);
			P += 3;
			int End = P + 2 + ((Rec[P] << 8) | Rec[P + 1]);
			Assert.Equal(Rec.Length, End);
			var Ext = new System.Collections.Generic.Dictionary<int, byte[]>();
			for (P += 2; P < End; )
			{
				int L = (Rec[P + 2] << 8) | Rec[P + 3];
				Ext.Add((Rec[P] << 8) | Rec[P + 1], Rec.AsSpan(P + 4, L).ToArray());
				P += 4 + L;
			}
			return Ext;
		}

		[Fact]
		public void ServerHellosCarryTheChosenSuiteAndExtensions()
		{
			Probe P = new Probe(16, 0xC02F, null, null, null);
			P.SendTls12Hello(Bytes(32, 50), Bytes(32, 60));
			byte[] Random, Sid;
			int Suite;
			var Ext = HelloExtensions(P.Sent[0], out Random, out Sid, out Suite);
			Assert.Equal(Bytes(32, 50), Random);
			Assert.Equal(Bytes(32, 60), Sid);
			Assert.Equal(0xC02F, Suite);
			Assert.Equal(new byte[] { 0 }, Ext[0xFF01]);      // empty renegotiated_connection
			Assert.Empty(Ext[23]);                             // extended_master_secret
			Assert.Equal(new byte[] { 1, 0 }, Ext[11]);        // ec_point_formats: uncompressed

			Probe Q = new Probe(32, 0x1302, null, null, null);
			byte[] Pub = Q.SendTls13Hello(Bytes(32, 70));
			Ext = HelloExtensions(Q.Sent[0], out Random, out Sid, out Suite);
			Assert.Equal(Bytes(32, 70), Sid);
			Assert.Equal(0x1302, Suite);
			Assert.Equal(new byte[] { 3, 4 }, Ext[43]);        // supported_versions: TLS 1.3
			Assert.Equal(Concat(new byte[] { 0, 29, 0, 32 }, Pub), Ext[51]);
		}

		[Fact]
		public async Task ClientHelloOfDotNetSslStreamIsParsed()
		{
			TcpListener L = new TcpListener(IPAddress.Loopback, 0);
			L.Start();
			try
			{
				int Port = ((IPEndPoint)L.LocalEndpoint).Port;
				Task Client = Task.Run(async () =>
				{
					using (TcpClient C = new TcpClient())
					{
						await C.ConnectAsync(IPAddress.Loopback, Port);
						using (SslStream S = new SslStream(C.GetStream(), false, (a, b, c, d) => true))
						{
							try
							{
								await S.AuthenticateAsClientAsync(new SslClientAuthenticationOptions
								{
									TargetHost = "server.example.test",
									EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13
								});
							}
							catch (Exception)
							{
								// the raw listener never answers
							}
						}
					}
				});
				using (TcpClient Conn = await L.AcceptTcpClientAsync())
				{
					NetworkStream NS = Conn.GetStream();
					byte[] Hdr = await ReadExactly(NS, 5);
					Assert.Equal(22, Hdr[0]);
					byte[] Body = await ReadExactly(NS, (Hdr[3] << 8) | Hdr[4]);
					Assert.Equal(1, Body[0]); // client_hello
					int MsgLen = (Body[1] << 16) | (Body[2] << 8) | Body[3];
					Hello H = Probe.Parse(Body.AsSpan(4, MsgLen).ToArray());
					Assert.Equal("server.example.test", H.ServerName);
					Assert.Equal(0x0303, H.LegacyVersion);
					Assert.Equal(32, H.Random.Length);
					Assert.True((H.SupportedVersions & 48) == 48); // TLS 1.2 and 1.3
					Assert.Contains(0x1301, H.CipherSuites);
					Assert.True(Probe.FindSuite(0x1301) >= 0);
					int X = Array.IndexOf(H.KeyShareGroups, 29);
					Assert.True(X >= 0);
					Assert.Equal(32, H.KeyShares[X].Length);
					Assert.Contains(0x0804, H.SignatureSchemes);
					Assert.True(H.NullCompression);
				}
				await Client;
			}
			finally
			{
				L.Stop();
			}
		}

		private static async Task<byte[]> ReadExactly(NetworkStream S, int N)
		{
			byte[] B = new byte[N];
			int Got = 0;
			while (Got < N)
			{
				int R = await S.ReadAsync(B, Got, N - Got);
				if (R <= 0) throw new EndOfStreamException();
				Got += R;
			}
			return B;
		}
	}
}
