using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using SBSSHKeyStorage;
using SBSSHServer;

namespace NSoftware.Tests
{
	public class SshServerTests
	{
		// The server's Open is not licence-gated, its Close is. A client is played here with .NET
		// crypto; the server's packets are read off OnSend, the client's fed through OnReceive.
		static readonly RSA SharedHostKey = RSA.Create(2048);

		sealed class Session
		{
			public readonly TElSSHServer Server = new TElSSHServer();
			public readonly Queue<byte> In = new Queue<byte>();
			public readonly List<byte> Out = new List<byte>();
			public readonly List<int> Errors = new List<int>();
			public readonly RSA HostKey = SharedHostKey;
			int outPos;

			public Session()
			{
				string pem = HostKey.ExportRSAPrivateKeyPem();
				TElSSHKey key = new TElSSHKey();
				Assert.Equal(0, key.LoadPrivateKey(Encoding.ASCII.GetBytes(pem), pem.Length, ""));
				TElSSHMemoryKeyStorage storage = new TElSSHMemoryKeyStorage(null);
				storage.Add(key);
				Server.KeyStorage = storage;
				Server.KexKeyStorage = storage;
				Server.OnSend += (s, b) => Out.AddRange(b);
				Server.OnReceive += (object s, ref byte[] b, int max, out int n) => { n = 0; while (n < max && In.Count > 0) b[n++] = In.Dequeue(); };
				Server.OnError += (s, e) => Errors.Add(e);
			}

			public void Feed(byte[] data)
			{
				foreach (byte b in data)
					In.Enqueue(b);
				for (int i = 0; i < 10000 && In.Count > 0; i++)
					Server.DataAvailable();
			}

			public string ReadLine()
			{
				int lf = Out.IndexOf(10, outPos);
				string line = Encoding.ASCII.GetString(Out.GetRange(outPos, lf - outPos).ToArray()).TrimEnd('\r');
				outPos = lf + 1;
				return line;
			}

			// one server packet: plain, or AES-CTR + HMAC-SHA-256 when Keys is given
			public byte[] ReadPacket(Ctr Keys = null, byte[] MacKey = null, uint Seq = 0)
			{
				byte[] first = Out.GetRange(outPos, 16).ToArray();
				byte[] head = Keys == null ? first : Keys.Transform(first);
				int len = (int)Be32(head, 0);
				byte[] rest = Out.GetRange(outPos + 16, len + 4 - 16).ToArray();
				byte[] packet = head.Concat(Keys == null ? rest : Keys.Transform(rest)).ToArray();
				outPos += len + 4;
				if (Keys != null)
				{
					byte[] mac = Out.GetRange(outPos, 32).ToArray();
					outPos += 32;
					Assert.Equal(HMACSHA256.HashData(MacKey, U32(Seq).Concat(packet).ToArray()), mac);
				}
				return packet.Skip(5).Take(len - 1 - packet[4]).ToArray();
			}

			public bool HasOutput => outPos < Out.Count;
		}

		// AES-128-CTR (RFC 4344): the counter block is the IV, incremented big-endian per block
		sealed class Ctr
		{
			readonly Aes aes = Aes.Create();
			readonly byte[] counter;
			byte[] stream = new byte[16];
			int pos = 16;

			public Ctr(byte[] Key, byte[] IV) { aes.Key = Key; counter = (byte[])IV.Clone(); }

			public byte[] Transform(byte[] Data)
			{
				byte[] r = new byte[Data.Length];
				for (int i = 0; i < Data.Length; i++)
				{
					if (pos == 16)
					{
						stream = aes.EncryptEcb(counter, PaddingMode.None);
						for (int j = 15; j >= 0 && ++counter[j] == 0; j--) { }
						pos = 0;
					}
					r[i] = (byte)(Data[i] ^ stream[pos++]);
				}
				return r;
			}
		}

		static uint Be32(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
		static byte[] U32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		static byte[] Str(byte[] s) => U32((uint)s.Length).Concat(s).ToArray();
		static byte[] Str(string s) => Str(Encoding.ASCII.GetBytes(s));
		static byte[] MPInt(byte[] mag)
		{
			mag = mag.SkipWhile(b => b == 0).ToArray();
			return Str(mag.Length > 0 && mag[0] >= 0x80 ? new byte[] { 0 }.Concat(mag).ToArray() : mag);
		}
		static string[] Reader(byte[] p, ref int o) { int n = (int)Be32(p, o); string s = Encoding.ASCII.GetString(p, o + 4, n); o += 4 + n; return s.Split(','); }
		static byte[] ReadStr(byte[] p, ref int o) { int n = (int)Be32(p, o); byte[] s = p.Skip(o + 4).Take(n).ToArray(); o += 4 + n; return s; }

		// a client packet (block 16 with keys, else 8): length, padding length, payload, padding
		static byte[] Packet(byte[] payload, int block = 8)
		{
			int pad = block - (payload.Length + 5) % block;
			if (pad < 4)
				pad += block;
			return U32((uint)(payload.Length + pad + 1)).Concat(new[] { (byte)pad }).Concat(payload).Concat(new byte[pad]).ToArray();
		}

		// RFC 4253 7.2 with SHA-256: HASH(K || H || letter || session_id)
		static byte[] Derive(byte[] k, byte[] h, char letter, int size, byte[] sessionId = null) =>
			SHA256.HashData(k.Concat(h).Concat(new[] { (byte)letter }).Concat(sessionId ?? h).ToArray()).Take(size).ToArray();

		const string ClientVersion = "SSH-2.0-TestClient_1.0";

		// version lines, then EcdhExchange over plain packets; gives K (as mpint), H and V_S
		static (byte[] k, byte[] h, string vs) EcdhHandshake(Session s, string Cipher)
		{
			s.Server.Open();
			string vs = s.ReadLine();
			Assert.StartsWith("SSH-2.0-", vs);
			s.Feed(Encoding.ASCII.GetBytes(ClientVersion + "\r\n"));
			(byte[] k, byte[] h) = EcdhExchange(s, vs, Cipher, p => s.Feed(Packet(p)), () => s.ReadPacket());
			return (k, h, vs);
		}

		// KEXINITs, ecdh-sha2-nistp256 with the host key's signature over H checked, NEWKEYS both
		// ways (Send/Receive carry the payloads, under the keys in use)
		static (byte[] k, byte[] h) EcdhExchange(Session s, string vs, string Cipher, Action<byte[]> Send, Func<byte[]> Receive)
		{
			byte[] ic = KexInit("ecdh-sha2-nistp256", Cipher);
			Send(ic);
			byte[] isKex = Receive();
			Assert.Equal(20, isKex[0]);
			int o = 17;
			Assert.Contains("ecdh-sha2-nistp256", Reader(isKex, ref o));
			Assert.Contains("rsa-sha2-256", Reader(isKex, ref o));

			using ECDiffieHellman ecdh = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
			ECParameters pub = ecdh.ExportParameters(false);
			byte[] qc = new byte[] { 4 }.Concat(pub.Q.X).Concat(pub.Q.Y).ToArray();
			Send(new byte[] { 30 }.Concat(Str(qc)).ToArray());
			byte[] reply = Receive();
			Assert.Equal(31, reply[0]);
			o = 1;
			byte[] ks = ReadStr(reply, ref o), qs = ReadStr(reply, ref o), sig = ReadStr(reply, ref o);

			// the host key blob is the server's RSA key, and its signature covers H (RFC 5656 4)
			int ko = 0;
			Assert.Equal("ssh-rsa", Encoding.ASCII.GetString(ReadStr(ks, ref ko)));
			ReadStr(ks, ref ko);
			Assert.Equal(s.HostKey.ExportParameters(false).Modulus, ReadStr(ks, ref ko).SkipWhile(b => b == 0).ToArray());
			ECParameters peer = new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = qs.Skip(1).Take(32).ToArray(), Y = qs.Skip(33).ToArray() } };
			using ECDiffieHellman server = ECDiffieHellman.Create(peer);
			byte[] k = MPInt(ecdh.DeriveRawSecretAgreement(server.PublicKey));
			byte[] h = SHA256.HashData(Str(ClientVersion).Concat(Str(vs)).Concat(Str(ic)).Concat(Str(isKex)).Concat(Str(ks))
				.Concat(Str(qc)).Concat(Str(qs)).Concat(k).ToArray());
			int so = 0;
			Assert.Equal("rsa-sha2-256", Encoding.ASCII.GetString(ReadStr(sig, ref so)));
			Assert.True(s.HostKey.VerifyData(h, ReadStr(sig, ref so), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

			// NEWKEYS both ways; then traffic goes under the RFC 4253 7.2 keys: CS 'A','C','E', SC 'B','D','F'
			Send(new byte[] { 21 });
			Assert.Equal(new byte[] { 21 }, Receive());
			return (k, h);
		}

		[Fact]
		public void Close_IsRefusedWithoutLicence()
		{
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => new TElSSHServer().Close(false));
		}

		[Fact]
		public void Session_NegotiatesEcdhSwitchesKeysAndAcceptsSignedPublicKeyLogin()
		{
			Session s = new Session();
			(byte[] k, byte[] h, _) = EcdhHandshake(s, "aes128-ctr");
			Ctr cs = new Ctr(Derive(k, h, 'C', 16), Derive(k, h, 'A', 16));
			byte[] csMac = Derive(k, h, 'E', 32);
			Ctr sc = new Ctr(Derive(k, h, 'D', 16), Derive(k, h, 'B', 16));
			byte[] scMac = Derive(k, h, 'F', 32);
			uint seq = 3;
			Action<byte[], bool> send = (payload, spoilMac) =>
			{
				byte[] packet = Packet(payload, 16);
				byte[] mac = HMACSHA256.HashData(csMac, U32(spoilMac ? seq + 1 : seq).Concat(packet).ToArray());
				seq++;
				s.Feed(cs.Transform(packet).Concat(mac).ToArray());
			};
			send(new byte[] { 5 }.Concat(Str("ssh-userauth")).ToArray(), false);
			Assert.Equal(new byte[] { 6 }.Concat(Str("ssh-userauth")).ToArray(), s.ReadPacket(sc, scMac, 3));

			// "none" lists the enabled methods; then a publickey request signed with rsa-sha2-256
			// over session id, 50, user, service, "publickey", TRUE, algorithm and key (RFC 4252 7)
			byte[] user = Str("alice").Concat(Str("ssh-connection")).ToArray();
			send(new byte[] { 50 }.Concat(user).Concat(Str("none")).ToArray(), false);
			byte[] failure = s.ReadPacket(sc, scMac, 4);
			int fo = 1;
			Assert.Equal(51, failure[0]);
			Assert.Equal(new[] { "publickey", "password", "hostbased", "keyboard-interactive" }, Reader(failure, ref fo));
			using RSA userKey = RSA.Create(2048);
			RSAParameters up = userKey.ExportParameters(false);
			byte[] blob = Str("ssh-rsa").Concat(MPInt(up.Exponent)).Concat(MPInt(up.Modulus)).ToArray();
			byte[] body = new byte[] { 50 }.Concat(user).Concat(Str("publickey")).Concat(new byte[] { 1 }).Concat(Str("rsa-sha2-256")).Concat(Str(blob)).ToArray();
			byte[] signature = userKey.SignData(Str(h).Concat(body).ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			string seenUser = null;
			s.Server.OnAuthAttempt += (object o2, string u, int type, ref bool accept) => accept = true;
			s.Server.OnAuthPublicKey += (object o2, string u, TElSSHKey key, ref bool accept) => { seenUser = u; accept = key.Bits == 2048; };
			send(body.Concat(Str(Str("rsa-sha2-256").Concat(Str(signature)).ToArray())).ToArray(), false);
			Assert.Equal(new byte[] { 52 }, s.ReadPacket(sc, scMac, 5));
			Assert.Equal("alice", seenUser);
			Assert.Empty(s.Errors);

			// a packet whose MAC was made with another sequence number is refused (error 105) and the
			// server disconnects
			send(new byte[] { 2 }.Concat(Str("x")).ToArray(), true);
			Assert.Equal(new[] { 105 }, s.Errors);
			Assert.Equal(1, s.ReadPacket(sc, scMac, 6)[0]);
		}

		// aes128-gcm@openssh.com (RFC 5647): the length is the AAD, the nonce is the IV whose last
		// 8 bytes count the packets of each direction
		[Fact]
		public void Session_AesGcmPacketsAuthenticateLengthAndRefuseAlteredTags()
		{
			Session s = new Session();
			(byte[] k, byte[] h, _) = EcdhHandshake(s, "aes128-gcm@openssh.com");
			using AesGcm cs = new AesGcm(Derive(k, h, 'C', 16), 16), sc = new AesGcm(Derive(k, h, 'D', 16), 16);
			byte[] csIv = Derive(k, h, 'A', 12), scIv = Derive(k, h, 'B', 12);
			Func<byte[], ulong, byte[]> nonce = (iv, n) =>
			{
				byte[] r = (byte[])iv.Clone();
				ulong c = ((ulong)Be32(iv, 4) << 32 | Be32(iv, 8)) + n;
				U32((uint)(c >> 32)).Concat(U32((uint)c)).ToArray().CopyTo(r, 4);
				return r;
			};
			Action<byte[], ulong, bool> send = (payload, n, spoil) =>
			{
				int pad = 16 - (payload.Length + 1) % 16;
				if (pad < 4)
					pad += 16;
				byte[] plain = new[] { (byte)pad }.Concat(payload).Concat(new byte[pad]).ToArray();
				byte[] len = U32((uint)plain.Length), ct = new byte[plain.Length], tag = new byte[16];
				cs.Encrypt(nonce(csIv, n), plain, ct, tag, len);
				tag[0] ^= (byte)(spoil ? 1 : 0);
				s.Feed(len.Concat(ct).Concat(tag).ToArray());
			};
			send(new byte[] { 5 }.Concat(Str("ssh-userauth")).ToArray(), 0, false);
			byte[] wire = s.Out.Skip(s.Out.Count - 52).ToArray();
			int l = (int)Be32(wire, 0);
			Assert.Equal(32, l);
			byte[] reply = new byte[l];
			sc.Decrypt(nonce(scIv, 0), wire.Skip(4).Take(l).ToArray(), wire.Skip(4 + l).ToArray(), reply, wire.Take(4).ToArray());
			Assert.Equal(new byte[] { 6 }.Concat(Str("ssh-userauth")).ToArray(), reply.Skip(1).Take(l - 1 - reply[0]).ToArray());
			Assert.Empty(s.Errors);
			send(new byte[] { 2 }.Concat(Str("x")).ToArray(), 1, true);
			Assert.Equal(new[] { 105 }, s.Errors);
		}

		// a second key exchange under the first keys (RFC 4253 9): the session id stays the
		// first H, the new keys are derived from the new K and H with it
		[Fact]
		public void Rekey_KeepsSessionIdAndSwitchesToNewKeys()
		{
			Session s = new Session();
			(byte[] k, byte[] h, string vs) = EcdhHandshake(s, "aes128-ctr");
			Ctr cs = new Ctr(Derive(k, h, 'C', 16), Derive(k, h, 'A', 16)), sc = new Ctr(Derive(k, h, 'D', 16), Derive(k, h, 'B', 16));
			byte[] csMac = Derive(k, h, 'E', 32), scMac = Derive(k, h, 'F', 32);
			uint cseq = 3, sseq = 3;
			Action<byte[]> send = p =>
			{
				byte[] packet = Packet(p, 16);
				s.Feed(cs.Transform(packet).Concat(HMACSHA256.HashData(csMac, U32(cseq++).Concat(packet).ToArray())).ToArray());
			};
			(byte[] k2, byte[] h2) = EcdhExchange(s, vs, "aes128-ctr", send, () => s.ReadPacket(sc, scMac, sseq++));
			cs = new Ctr(Derive(k2, h2, 'C', 16, h), Derive(k2, h2, 'A', 16, h));
			sc = new Ctr(Derive(k2, h2, 'D', 16, h), Derive(k2, h2, 'B', 16, h));
			csMac = Derive(k2, h2, 'E', 32, h);
			scMac = Derive(k2, h2, 'F', 32, h);
			send(new byte[] { 5 }.Concat(Str("ssh-userauth")).ToArray());
			Assert.Equal(new byte[] { 6 }.Concat(Str("ssh-userauth")).ToArray(), s.ReadPacket(sc, scMac, sseq));
			Assert.Empty(s.Errors);
		}

		static byte[] KexInit(string kex, string cipher = "aes128-ctr") => new byte[] { 20 }.Concat(new byte[16])
			.Concat(Str(kex)).Concat(Str("rsa-sha2-256"))
			.Concat(Str(cipher)).Concat(Str(cipher)).Concat(Str("hmac-sha2-256")).Concat(Str("hmac-sha2-256"))
			.Concat(Str("none")).Concat(Str("none")).Concat(Str("")).Concat(Str("")).Concat(new byte[5]).ToArray();

		static BigInteger Big(byte[] mag) => new BigInteger(mag, isUnsigned: true, isBigEndian: true);
		static byte[] MPInt(BigInteger v) => MPInt(v.ToByteArray(isUnsigned: true, isBigEndian: true));

		// diffie-hellman-group14-sha256 (RFC 8268) and the SHA-256 group exchange (RFC 4419):
		// the server's f and its host-key signature over H (which covers min, n, max, p, g with GEX)
		[Theory]
		[InlineData("diffie-hellman-group14-sha256")]
		[InlineData("diffie-hellman-group-exchange-sha256")]
		public void DhKex_ServerSignsExchangeHash(string kex)
		{
			Session s = new Session();
			s.Server.Open();
			string vs = s.ReadLine();
			const string vc = "SSH-2.0-TestClient_1.0";
			byte[] ic = KexInit(kex);
			s.Feed(Encoding.ASCII.GetBytes(vc + "\r\n").Concat(Packet(ic)).ToArray());
			byte[] isKex = s.ReadPacket();
			bool gex = kex.Contains("exchange");
			BigInteger p, g = 2;
			byte[] gexPart = new byte[0];
			if (gex)
			{
				byte[] range = U32(3072).Concat(U32(3072)).Concat(U32(8192)).ToArray();
				s.Feed(Packet(new byte[] { 34 }.Concat(range).ToArray()));
				byte[] group = s.ReadPacket();
				Assert.Equal(31, group[0]);
				int go = 1;
				p = Big(ReadStr(group, ref go));
				g = Big(ReadStr(group, ref go));
				Assert.Equal(3072, (int)p.GetBitLength());
				Assert.True(BigInteger.ModPow(2, p - 1, p).IsOne);
				gexPart = range.Concat(MPInt(p)).Concat(MPInt(g)).ToArray();
			}
			else
				p = Big(Enumerable.Range(0, 256).Select(i => Convert.ToByte(SBSSHConstants.__Global.SSH_MODULI[77].Substring(2 * i, 2), 16)).ToArray());
			BigInteger x = Big(RandomNumberGenerator.GetBytes(32));
			byte[] e = MPInt(BigInteger.ModPow(g, x, p));
			s.Feed(Packet(new byte[] { (byte)(gex ? 32 : 30) }.Concat(e).ToArray()));
			byte[] reply = s.ReadPacket();
			Assert.Equal(gex ? 33 : 31, reply[0]);
			int o = 1;
			byte[] ks = ReadStr(reply, ref o), f = ReadStr(reply, ref o), sig = ReadStr(reply, ref o);
			byte[] k = MPInt(BigInteger.ModPow(Big(f), x, p));
			byte[] h = SHA256.HashData(Str(vc).Concat(Str(vs)).Concat(Str(ic)).Concat(Str(isKex)).Concat(Str(ks))
				.Concat(gexPart).Concat(e).Concat(Str(f)).Concat(k).ToArray());
			int so = 0;
			ReadStr(sig, ref so);
			Assert.True(s.HostKey.VerifyData(h, ReadStr(sig, ref so), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
			s.Feed(Packet(new byte[] { 21 }));
			Assert.Equal(new byte[] { 21 }, s.ReadPacket());
			Assert.Empty(s.Errors);
		}

		// RC4 keyed as handshake obfuscation keys it: SHA-1 of seed, password and direction, hashed
		// again 6000 times, 16 bytes; the first 1536 bytes of the stream dropped
		sealed class Rc4
		{
			readonly byte[] S = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
			int i, j;

			public Rc4(byte[] seed, string password, string direction)
			{
				byte[] h = SHA1.HashData(seed.Concat(Encoding.UTF8.GetBytes(password)).Concat(Encoding.ASCII.GetBytes(direction)).ToArray());
				for (int n = 0; n < 6000; n++)
					h = SHA1.HashData(h);
				for (int a = 0, b = 0; a < 256; a++)
				{
					b = (b + S[a] + h[a % 16]) & 255;
					(S[a], S[b]) = (S[b], S[a]);
				}
				Transform(new byte[1536]);
			}

			public byte[] Transform(byte[] data)
			{
				byte[] r = new byte[data.Length];
				for (int n = 0; n < data.Length; n++)
				{
					i = (i + 1) & 255;
					j = (j + S[i]) & 255;
					(S[i], S[j]) = (S[j], S[i]);
					r[n] = (byte)(data[n] ^ S[(S[i] + S[j]) & 255]);
				}
				return r;
			}
		}

		// the client's seed message: seed, then under its stream the magic 0x0BF5CA7E, the junk
		// length and the junk; the server answers with its version line under its own stream,
		// and reads the client's line and packets under the client's stream
		[Fact]
		public void ObfuscatedHandshake_ReadsSeedAndObfuscatesBothDirections()
		{
			byte[] seed = RandomNumberGenerator.GetBytes(16);
			Session s = new Session();
			s.Server.ObfuscateHandshake = true;
			s.Server.ObfuscationPassword = "pass";
			s.Server.Open();
			Assert.Empty(s.Out);
			Rc4 cs = new Rc4(seed, "pass", "client_to_server");
			s.Feed(seed.Concat(cs.Transform(U32(0x0BF5CA7E).Concat(U32(40)).Concat(new byte[40]).ToArray())).ToArray());
			Rc4 sc = new Rc4(seed, "pass", "server_to_client");
			byte[] line = sc.Transform(s.Out.ToArray());
			Assert.StartsWith("SSH-2.0-", Encoding.ASCII.GetString(line));
			Assert.Equal(10, line[line.Length - 1]);
			int sent = s.Out.Count;
			s.Feed(cs.Transform(Encoding.ASCII.GetBytes("SSH-2.0-x\r\n").Concat(Packet(KexInit("ecdh-sha2-nistp256"))).ToArray()));
			byte[] kex = sc.Transform(s.Out.Skip(sent).ToArray());
			Assert.Equal(20, kex[5]);
			Assert.Empty(s.Errors);

			// a seed under another password: the magic does not match, nothing is answered
			Session other = new Session();
			other.Server.ObfuscateHandshake = true;
			other.Server.ObfuscationPassword = "other";
			other.Server.Open();
			other.Feed(seed.Concat(new Rc4(seed, "pass", "client_to_server").Transform(U32(0x0BF5CA7E).Concat(U32(0)).ToArray())).ToArray());
			Assert.Empty(other.Out);
		}

		// keyboard-interactive login (RFC 4256), then channel opens (RFC 4254 5.1, 6.3.2) and stderr
		// data larger than the client's maximum packet (RFC 4254 5.2)
		[Fact]
		public void Session_KeyboardLoginIsReportedAndChannelOpensAreAnswered()
		{
			Session s = new Session();
			(byte[] k, byte[] h, _) = EcdhHandshake(s, "aes128-ctr");
			Ctr cs = new Ctr(Derive(k, h, 'C', 16), Derive(k, h, 'A', 16)), sc = new Ctr(Derive(k, h, 'D', 16), Derive(k, h, 'B', 16));
			byte[] csMac = Derive(k, h, 'E', 32), scMac = Derive(k, h, 'F', 32);
			uint cseq = 3, sseq = 3;
			Action<byte[]> send = p =>
			{
				byte[] packet = Packet(p, 16);
				s.Feed(cs.Transform(packet).Concat(HMACSHA256.HashData(csMac, U32(cseq++).Concat(packet).ToArray())).ToArray());
			};
			Func<byte[]> receive = () => s.ReadPacket(sc, scMac, sseq++);
			List<int> succeeded = new List<int>();
			SBSSHCommon.TElSSHTunnelConnection session = null;
			s.Server.OnAuthAttempt += (object o, string u, int type, ref bool accept) => accept = true;
			s.Server.OnAuthKeyboard += (object o, string u, SBStringList.TElStringList sub, ref string name, ref string instr, SBStringList.TElStringList req, SBUtils.TElBits echoes) => req.Add("Code: ");
			s.Server.OnAuthKeyboardResponse += (object o, SBStringList.TElStringList req, SBStringList.TElStringList resp, ref string name, ref string instr, SBStringList.TElStringList newReq, SBUtils.TElBits echoes, ref bool accept) => accept = resp[0] == "1234";
			s.Server.OnAuthSucceeded += (o, type) => succeeded.Add(type);
			s.Server.OnBeforeOpenX11Forwarding += (object o, string ip, int port, ref bool accept) => accept = ip == "127.0.0.1" && port == 6010;
			s.Server.OnOpenSession += (o, c) => session = c;

			send(new byte[] { 5 }.Concat(Str("ssh-userauth")).ToArray());
			Assert.Equal(6, receive()[0]);
			send(new byte[] { 50 }.Concat(Str("alice")).Concat(Str("ssh-connection")).Concat(Str("keyboard-interactive")).Concat(Str("")).Concat(Str("")).ToArray());
			Assert.Equal(60, receive()[0]);
			send(new byte[] { 61 }.Concat(U32(1)).Concat(Str("1234")).ToArray());
			Assert.Equal(new byte[] { 52 }, receive());
			Assert.Equal(new[] { 16 }, succeeded);

			// an x11 channel is confirmed, a type the server does not know is refused with reason 3
			send(new byte[] { 90 }.Concat(Str("x11")).Concat(U32(7)).Concat(U32(1 << 20)).Concat(U32(16384)).Concat(Str("127.0.0.1")).Concat(U32(6010)).ToArray());
			byte[] x11 = receive();
			Assert.Equal(91, x11[0]);
			Assert.Equal(7u, Be32(x11, 1));
			send(new byte[] { 90 }.Concat(Str("unknown@example.org")).Concat(U32(8)).Concat(U32(1 << 20)).Concat(U32(16384)).ToArray());
			byte[] refused = receive();
			Assert.Equal(92, refused[0]);
			Assert.Equal(new byte[] { 0, 0, 0, 8, 0, 0, 0, 3 }, refused.Skip(1).Take(8).ToArray());

			// 40000 bytes of stderr go out whole, in packets of at most 16384 data bytes
			send(new byte[] { 90 }.Concat(Str("session")).Concat(U32(9)).Concat(U32(1 << 20)).Concat(U32(16384)).ToArray());
			Assert.Equal(91, receive()[0]);
			session.SendExtendedData(new byte[40000]);
			List<int> sizes = new List<int>();
			while (s.HasOutput)
			{
				byte[] data = receive();
				Assert.Equal(95, data[0]);
				sizes.Add((int)Be32(data, 9));
			}
			Assert.Equal(new[] { 16384, 16384, 7232 }, sizes);
			Assert.Empty(s.Errors);
		}

		[Fact]
		public void Session_RefusesSsh1ClientsAndPacketsWithBadPadding()
		{
			Session old = new Session();
			old.Server.Open();
			old.ReadLine();
			old.Feed(Encoding.ASCII.GetBytes("SSH-1.5-Old\r\n"));
			Assert.Equal(2, old.Errors.First());

			Session s = new Session();
			s.Server.Open();
			s.ReadLine();
			byte[] p = Packet(new byte[] { 2, 0, 0, 0, 0 });
			p[4] = 2; // fewer than 4 bytes of padding (RFC 4253 6)
			s.Feed(Encoding.ASCII.GetBytes("SSH-2.0-x\r\n").Concat(p).ToArray());
			Assert.Equal(20, s.ReadPacket()[0]);
			Assert.Equal(new[] { 6 }, s.Errors);
			Assert.Equal(1, s.ReadPacket()[0]);
		}
	}
}
