using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using SBSSHClient;
using SBSSHCommon;
using SBStringList;

namespace NSoftware.Tests
{
	public class SshTransportTests
	{
		// The client's own transport members are protected internal: a subclass reaches them
		// without passing the licence-gated Open.
		sealed class Peer : TElSSHClient
		{
			public readonly Queue<byte> Incoming = new Queue<byte>();
			public readonly List<byte[]> Sent = new List<byte[]>();
			public readonly List<string> Debug = new List<string>();
			public readonly List<int> Errors = new List<int>();

			public Peer()
			{
				OnSend += (s, b) => Sent.Add(b);
				OnReceive += Receive;
				OnDebugData += (s, b) => Debug.Add(Encoding.UTF8.GetString(b));
				OnError += (s, e) => Errors.Add(e);
			}

			void Receive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
			{
				Written = 0;
				while (Written < MaxSize && Incoming.Count > 0)
					Buffer[Written++] = Incoming.Dequeue();
			}

			static int Block(int cipher) => SBSSHConstants.__Global.SSH2CipherBlockSizes[cipher];

			void Algorithms(int cipher, int mac)
			{
				FSSH2Params.EncryptionAlgorithmCS = FSSH2Params.EncryptionAlgorithmSC = cipher;
				FEncryptionAlgorithmCS = FEncryptionAlgorithmSC = (short)cipher;
				FSSH2Params.MacAlgorithmCS = FSSH2Params.MacAlgorithmSC = mac;
				FMacAlgorithmCS = FMacAlgorithmSC = (short)mac;
				FSSH2Params.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				FSSH2State = TSBSSHState.ssEstablished;
			}

			// the sending end: RFC 4253 7.2 keys of both directions
			public void AsSender(int cipher, int mac, byte[] k, byte[] h)
			{
				Algorithms(cipher, mac);
				FSSH2Params.SessionID = h;
				SSH2GenerateKeys(k, h, h.Length);
			}

			// the receiving end takes the sender's client-to-server keys as its input keys
			public void AsReceiver(int cipher, int mac, byte[] k, byte[] h)
			{
				AsSender(cipher, mac, k, h);
				byte[] iv = SSH2ProduceKeyData(k, h, h.Length, new byte[] { (byte)'A' }, Block(cipher));
				byte[] key = SSH2ProduceKeyData(k, h, h.Length, new byte[] { (byte)'C' }, SBSSHConstants.__Global.SSH2CipherKeyLengths[cipher]);
				FSSH2Params.MacKeySC = SSH2ProduceKeyData(k, h, h.Length, new byte[] { (byte)'E' }, SBSSHConstants.__Global.SSH2MacKeySizes[mac]);
				SSH2SetDecryptionKeys(key, iv);
				FSSH2Params.EncSCBlockSize = Block(cipher);
				FClientState = TSSHClientState.csIdentificationLineSent;
				FVersion = 2;
				bool lengthFirst = cipher >= 31 || mac == 19 || mac == 20;
				FInBufferNeeded = lengthFirst ? 4 : Math.Max(8, Block(cipher));
			}

			public void SendDebug(string text)
			{
				byte[] msg = Encoding.UTF8.GetBytes(text);
				int off = 5;
				FOutBuffer[off++] = 4; // SSH_MSG_DEBUG
				FOutBuffer[off++] = 1;
				byte[] s = SBSSHUtils.__Global.WriteString(msg, false);
				Array.Copy(s, 0, FOutBuffer, off, s.Length);
				off += s.Length;
				byte[] lang = SBSSHUtils.__Global.WriteString(new byte[0], false);
				Array.Copy(lang, 0, FOutBuffer, off, lang.Length);
				off += lang.Length;
				SSH2SendOnTransportLayer(off - 5);
			}

			public void Pump()
			{
				int guard = 0;
				while (Incoming.Count > 0 && guard++ < 10000)
					DataAvailable();
			}

			public uint InSequence => FSSH2ServerSequenceNumber;

			public void Versions(string client, string server)
			{
				FHandshakeParams.ClientVersionString = Encoding.ASCII.GetBytes(client);
				FHandshakeParams.ServerVersionString = Encoding.ASCII.GetBytes(server);
				FClientState = TSSHClientState.csIdentificationLineSent;
			}

			public void KexInit(byte[] payload) => SSH2ParseKexInit(payload, payload.Length);

			public void KexEcdhReply(byte[] payload) => SSH2ParseKexECDHReply(payload, payload.Length);

			public SBSSHKeyStorage.TElSSHKey HostKey => FServerKey;

			public void PrepareOffer() => ArrangeSymmetricCiphers();

			public void Choose(TElStringList lines) => SSH2ChooseAlgorithms(lines);

			public byte[] Derive(byte[] k, byte[] h, byte[] sessionId, char letter, int needed)
			{
				FSSH2Params.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				FSSH2Params.SessionID = sessionId;
				return SSH2ProduceKeyData(k, h, h.Length, new byte[] { (byte)letter }, needed);
			}
		}

		static byte[] Bytes(int n, int seed)
		{
			byte[] b = new byte[n];
			new Random(seed).NextBytes(b);
			return b;
		}

		[Fact]
		public void OpenIsBehindTheLicenceCheck()
		{
			TElSSHClient client = new TElSSHClient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Open());
		}

		// aes128-ctr + hmac-sha2-256 (MAC over the plain packet), aes256-ctr + hmac-sha2-512-etm,
		// aes128-cbc + hmac-sha1, aes256-gcm@openssh.com, AEAD_AES_128_GCM, chacha20-poly1305 (35, 36)
		[Theory]
		[InlineData(5, 8)]
		[InlineData(7, 20)]
		[InlineData(2, 0)]
		[InlineData(34, 17)]
		[InlineData(31, 16)]
		[InlineData(35, 18)]
		[InlineData(36, 18)]
		public void BinaryPacketsRoundTripWithPaddingAndMac(int cipher, int mac)
		{
			byte[] k = SBSSHUtils.__Global.WriteSSH2MPInt(Bytes(32, 1), 32);
			byte[] h = Bytes(32, 2);
			Peer a = new Peer();
			Peer b = new Peer();
			a.AsSender(cipher, mac, k, h);
			b.AsReceiver(cipher, mac, k, h);

			a.SendDebug("first packet");
			a.SendDebug(new string('x', 300));
			Assert.Equal(2, a.Sent.Count);
			int block = Math.Max(8, SBSSHConstants.__Global.SSH2CipherBlockSizes[cipher]);
			int tag = SBSSHConstants.__Global.SSH2MacDigestSizes[mac];
			foreach (byte[] packet in a.Sent)
			{
				int body = packet.Length - tag;
				// whole blocks; the length field is left out of the alignment for AEAD and EtM
				Assert.Equal(0, (cipher >= 31 || mac >= 19 ? body - 4 : body) % block);
				Assert.DoesNotContain("first packet", Encoding.ASCII.GetString(packet));
			}
			foreach (byte[] packet in a.Sent)
				foreach (byte x in packet)
					b.Incoming.Enqueue(x);
			b.Pump();
			Assert.Empty(b.Errors);
			Assert.Equal(new[] { "first packet", new string('x', 300) }, b.Debug.ToArray());
			Assert.Equal(2u, b.InSequence);
		}

		[Theory]
		[InlineData(5, 8)]
		[InlineData(7, 20)]
		[InlineData(34, 17)]
		[InlineData(35, 18)]
		public void AlteredPacketIsRejected(int cipher, int mac)
		{
			byte[] k = SBSSHUtils.__Global.WriteSSH2MPInt(Bytes(32, 3), 32);
			byte[] h = Bytes(32, 4);
			Peer a = new Peer();
			Peer b = new Peer();
			a.AsSender(cipher, mac, k, h);
			b.AsReceiver(cipher, mac, k, h);
			a.SendDebug("payload that gets altered");
			byte[] packet = a.Sent[0];
			packet[packet.Length - 20] ^= 0x01;
			foreach (byte x in packet)
				b.Incoming.Enqueue(x);
			b.Pump();
			Assert.Empty(b.Debug);
			Assert.Contains(105, b.Errors);
		}

		// "chacha20-poly1305" (35) is the RFC 8439 AEAD over the body with the encrypted length as
		// AAD, main key K_2 (first 32 bytes), nonce = 32 zero bits + 64-bit sequence number
		[Fact]
		public void ChaChaPacketOpensWithTheRfc8439Aead()
		{
			byte[] k = SBSSHUtils.__Global.WriteSSH2MPInt(Bytes(32, 5), 32);
			byte[] h = Bytes(32, 6);
			Peer a = new Peer();
			a.AsSender(35, 18, k, h);
			a.SendDebug("one");
			a.SendDebug("two");
			byte[] key = a.Derive(k, h, h, 'C', 64);
			using (ChaCha20Poly1305 aead = new ChaCha20Poly1305(key.AsSpan(0, 32)))
				for (int seq = 0; seq < 2; seq++)
				{
					byte[] p = a.Sent[seq];
					byte[] nonce = new byte[12];
					nonce[11] = (byte)seq;
					byte[] plain = new byte[p.Length - 20];
					aead.Decrypt(nonce, p.AsSpan(4, plain.Length), p.AsSpan(p.Length - 16), plain, p.AsSpan(0, 4));
					Assert.Equal(4, plain[1]); // SSH_MSG_DEBUG after padding_length
					Assert.Equal(seq == 0 ? "one" : "two", Encoding.ASCII.GetString(plain, 7, 3));
				}
		}

		static TElStringList KexLines(string kex, string hostKey, string cs, string sc, string macCs, string macSc)
		{
			TElStringList l = new TElStringList();
			foreach (string s in new[] { kex, hostKey, cs, sc, macCs, macSc, "none,zlib", "none", "", "" })
				l.Add(s);
			return l;
		}

		[Fact]
		public void KexInitNegotiationTakesTheFirstClientAlgorithmTheServerHas()
		{
			Peer c = new Peer();
			c.PrepareOffer();
			c.Choose(KexLines("diffie-hellman-group14-sha256,unknown-kex,curve25519-sha256",
				"rsa-sha2-256,ssh-ed25519", "aes128-ctr,aes256-ctr", "aes128-ctr",
				"hmac-sha1,hmac-sha2-256", "hmac-sha1"));
			Assert.Empty(c.Errors);
			Assert.Equal("curve25519-sha256", SBSSHConstants.__Global.SSH2KexStrings[c.KexAlgorithm]);
			Assert.Equal("ssh-ed25519", SBSSHConstants.__Global.SSH2PublicStrings[c.PublicKeyAlgorithm]);
			Assert.Equal("aes256-ctr", SBSSHConstants.__Global.SSH2CipherStrings[c.EncryptionAlgorithmClientToServer]);
			Assert.Equal("aes128-ctr", SBSSHConstants.__Global.SSH2CipherStrings[c.EncryptionAlgorithmServerToClient]);
			Assert.Equal("hmac-sha2-256", SBSSHConstants.__Global.SSH2MacStrings[c.MacAlgorithmClientToServer]);
			Assert.Equal("hmac-sha1", SBSSHConstants.__Global.SSH2MacStrings[c.MacAlgorithmServerToClient]);
			Assert.Equal("none", SBSSHConstants.__Global.SSH2CompStrings[c.CompressionAlgorithmClientToServer]);

			// an AEAD cipher brings its own MAC; a disabled algorithm is never chosen
			Peer d = new Peer();
			d.set_KexAlgorithms(19, false);
			d.PrepareOffer();
			d.Choose(KexLines("curve25519-sha256,ecdh-sha2-nistp256", "ssh-ed25519",
				"aes256-gcm@openssh.com", "aes256-gcm@openssh.com", "no-such-mac", "no-such-mac"));
			Assert.Empty(d.Errors);
			Assert.Equal("ecdh-sha2-nistp256", SBSSHConstants.__Global.SSH2KexStrings[d.KexAlgorithm]);
			Assert.Equal("AEAD_AES_256_GCM", SBSSHConstants.__Global.SSH2MacStrings[d.MacAlgorithmClientToServer]);

			// nothing in common: error 7 (unsupported algorithm)
			Peer e = new Peer();
			e.PrepareOffer();
			e.Choose(KexLines("gss-unknown", "ssh-ed25519", "aes128-ctr", "aes128-ctr", "hmac-sha1", "hmac-sha1"));
			Assert.Contains(7, e.Errors);
		}

		static byte[] Cat(params byte[][] parts)
		{
			List<byte> r = new List<byte>();
			foreach (byte[] p in parts)
				r.AddRange(p);
			return r.ToArray();
		}

		static byte[] Str(byte[] s) => SBSSHUtils.__Global.WriteString(s, false);

		static byte[] Str(string s) => Str(Encoding.ASCII.GetBytes(s));

		static byte[] Mp(byte[] v) => SBSSHUtils.__Global.WriteSSH2MPInt(v, v.Length);

		// the payload of an unencrypted packet (RFC 4253 6)
		static byte[] Payload(byte[] packet)
		{
			int len = (packet[0] << 24) | (packet[1] << 16) | (packet[2] << 8) | packet[3];
			byte[] r = new byte[len - packet[4] - 1];
			Array.Copy(packet, 5, r, 0, r.Length);
			return r;
		}

		static byte[] ReadStr(byte[] b, ref int pos)
		{
			int len = (b[pos] << 24) | (b[pos + 1] << 16) | (b[pos + 2] << 8) | b[pos + 3];
			byte[] r = new byte[len];
			Array.Copy(b, pos + 4, r, 0, len);
			pos += 4 + len;
			return r;
		}

		// ecdh-sha2-nistp256 with an ecdsa-sha2-nistp256 host key: the server side is played with
		// .NET; the client must accept the signature over its own exchange hash and send NEWKEYS
		[Fact]
		public void EcdhKeyExchangeVerifiesTheServerSignatureOverTheExchangeHash()
		{
			Peer c = new Peer();
			c.Versions("SSH-2.0-TestClient", "SSH-2.0-TestServer");
			byte[] serverKexInit = Cat(new byte[] { 20 }, new byte[16], Str("ecdh-sha2-nistp256"), Str("ecdsa-sha2-nistp256"),
				Str("aes128-ctr"), Str("aes128-ctr"), Str("hmac-sha2-256"), Str("hmac-sha2-256"), Str("none"), Str("none"),
				Str(""), Str(""), new byte[] { 0, 0, 0, 0, 0 });
			c.KexInit(serverKexInit);
			Assert.Empty(c.Errors);
			Assert.Equal(2, c.Sent.Count);
			byte[] clientKexInit = Payload(c.Sent[0]);
			Assert.Equal(20, clientKexInit[0]);
			byte[] init = Payload(c.Sent[1]);
			Assert.Equal(30, init[0]);
			int pos = 1;
			byte[] qc = ReadStr(init, ref pos);
			Assert.Equal(65, qc.Length);

			using (ECDsa host = ECDsa.Create(ECCurve.NamedCurves.nistP256))
			using (ECDiffieHellman eph = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256))
			{
				ECParameters hp = host.ExportParameters(false);
				byte[] ks = Cat(Str("ecdsa-sha2-nistp256"), Str("nistp256"), Str(Cat(new byte[] { 4 }, hp.Q.X, hp.Q.Y)));
				ECParameters ep = eph.ExportParameters(false);
				byte[] qs = Cat(new byte[] { 4 }, ep.Q.X, ep.Q.Y);
				ECParameters peer = new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = qc[1..33], Y = qc[33..65] } };
				byte[] k;
				using (ECDiffieHellman clientPub = ECDiffieHellman.Create(peer))
					k = eph.DeriveRawSecretAgreement(clientPub.PublicKey);
				byte[] h = SHA256.HashData(Cat(Str("SSH-2.0-TestClient"), Str("SSH-2.0-TestServer"), Str(clientKexInit), Str(serverKexInit),
					Str(ks), Str(qc), Str(qs), Mp(k)));
				// RFC 5656 3.1.2: ECDSA over H with the curve's hash
				byte[] sig = host.SignData(h, HashAlgorithmName.SHA256);
				byte[] sigBlob = Cat(Str("ecdsa-sha2-nistp256"), Str(Cat(Mp(sig[0..32]), Mp(sig[32..64]))));
				c.KexEcdhReply(Cat(new byte[] { 31 }, Str(ks), Str(qs), Str(sigBlob)));
				Assert.Empty(c.Errors);
				Assert.Equal(3, c.Sent.Count);
				Assert.Equal(new byte[] { 21 }, Payload(c.Sent[2]));

				// a signature over anything else is refused
				Peer d = new Peer();
				d.Versions("SSH-2.0-TestClient", "SSH-2.0-TestServer");
				d.KexInit(serverKexInit);
				byte[] other = host.SignData(Encoding.ASCII.GetBytes("not the exchange hash"), HashAlgorithmName.SHA256);
				byte[] badSig = Cat(Str("ecdsa-sha2-nistp256"), Str(Cat(Mp(other[0..32]), Mp(other[32..64]))));
				d.KexEcdhReply(Cat(new byte[] { 31 }, Str(ks), Str(qs), Str(badSig)));
				Assert.NotEmpty(d.Errors);
				Assert.DoesNotContain(d.Sent, x => Payload(x)[0] == 21);
			}
		}

		[Fact]
		public void KeyDerivationFollowsRfc4253()
		{
			byte[] k = SBSSHUtils.__Global.WriteSSH2MPInt(Bytes(64, 5), 64);
			byte[] h = Bytes(32, 6);
			byte[] sid = Bytes(32, 7);
			byte[] got = new Peer().Derive(k, h, sid, 'C', 80);

			// K1 = HASH(K || H || "C" || session_id), K2 = HASH(K || H || K1), K3 = HASH(K || H || K1 || K2)
			List<byte> expected = new List<byte>();
			using (SHA256 sha = SHA256.Create())
			{
				List<byte> first = new List<byte>(k);
				first.AddRange(h);
				first.Add((byte)'C');
				first.AddRange(sid);
				expected.AddRange(sha.ComputeHash(first.ToArray()));
				while (expected.Count < 80)
				{
					List<byte> next = new List<byte>(k);
					next.AddRange(h);
					next.AddRange(expected);
					expected.AddRange(sha.ComputeHash(next.ToArray()));
				}
			}
			Assert.Equal(expected.GetRange(0, 80).ToArray(), got);
		}
	}
}
