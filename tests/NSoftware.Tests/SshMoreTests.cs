using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using SBSSHKeyStorage;

namespace NSoftware.Tests
{
	public class SshMoreTests
	{
		static byte[] SshString(byte[] s)
		{
			byte[] r = new byte[4 + s.Length];
			r[0] = (byte)(s.Length >> 24); r[1] = (byte)(s.Length >> 16); r[2] = (byte)(s.Length >> 8); r[3] = (byte)s.Length;
			Array.Copy(s, 0, r, 4, s.Length);
			return r;
		}

		static byte[] Mpint(byte[] v)
		{
			int i = 0;
			while (i < v.Length - 1 && v[i] == 0) i++;
			byte[] t = new byte[v.Length - i];
			Array.Copy(v, i, t, 0, t.Length);
			if (t[0] >= 0x80)
			{
				byte[] p = new byte[t.Length + 1];
				Array.Copy(t, 0, p, 1, t.Length);
				t = p;
			}
			return SshString(t);
		}

		static byte[] Cat(params byte[][] parts)
		{
			List<byte> l = new List<byte>();
			foreach (byte[] p in parts) l.AddRange(p);
			return l.ToArray();
		}

		static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }

		// the key keeps integers in SSH mpint form (a zero byte before a set top bit)
		static byte[] Unsigned(byte[] v)
		{
			int i = 0;
			while (i < v.Length - 1 && v[i] == 0) i++;
			byte[] r = new byte[v.Length - i];
			Array.Copy(v, i, r, 0, r.Length);
			return r;
		}

		static string Lines(byte[] data, out int count)
		{
			string b64 = Convert.ToBase64String(data);
			StringBuilder sb = new StringBuilder();
			count = 0;
			for (int i = 0; i < b64.Length; i += 64, count++)
				sb.Append(b64, i, Math.Min(64, b64.Length - i)).Append("\r\n");
			return sb.ToString();
		}

		static readonly RSAParameters Rsa = MakeRsa();

		static RSAParameters MakeRsa()
		{
			using (RSA r = RSA.Create(1024))
				return r.ExportParameters(true);
		}

		static byte[] RsaBlob() { return Cat(SshString(Ascii("ssh-rsa")), Mpint(Rsa.Exponent), Mpint(Rsa.Modulus)); }

		[Fact]
		public void OpenSshPublicKeyLineLoadsWithFingerprintsAndWritesBack()
		{
			byte[] blob = RsaBlob();
			string line = "ssh-rsa " + Convert.ToBase64String(blob) + " user@host";
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPublicKey(Ascii(line), line.Length));
			Assert.Equal(0, key.Algorithm);
			Assert.Equal(1024, key.Bits);
			Assert.Equal("user@host", key.Comment);
			Assert.Equal(Rsa.Modulus, Unsigned(key.RSAPublicModulus));
			Assert.Equal(Convert.ToBase64String(SHA256.HashData(blob)).TrimEnd('='), key.FingerprintSHA256String);
			Assert.Equal(BitConverter.ToString(MD5.HashData(blob)).Replace('-', ':').ToLowerInvariant(), key.FingerprintMD5String);

			byte[] outBuf = null;
			int size = 0;
			Assert.Equal(3335, key.SavePublicKey(ref outBuf, ref size, SBTypes.TSBEOLMarker.emLF));
			outBuf = new byte[size];
			Assert.Equal(0, key.SavePublicKey(ref outBuf, ref size, SBTypes.TSBEOLMarker.emLF));
			Assert.Equal(line + "\n", Encoding.ASCII.GetString(outBuf, 0, size));

			// SSH-1 text form: "bits exponent modulus comment"
			key.KeyFormat = TSBSSHKeyFormat.kfSSH1;
			size = 0;
			Assert.Equal(3335, key.SavePublicKey(ref outBuf, ref size, SBTypes.TSBEOLMarker.emLF));
			outBuf = new byte[size];
			Assert.Equal(0, key.SavePublicKey(ref outBuf, ref size, SBTypes.TSBEOLMarker.emLF));
			string ssh1 = Encoding.ASCII.GetString(outBuf, 0, size);
			System.Numerics.BigInteger nn = new System.Numerics.BigInteger(Rsa.Modulus, true, true);
			Assert.Equal("1024 65537 " + nn.ToString() + " user@host\n", ssh1);
			TElSSHKey k1 = new TElSSHKey();
			Assert.Equal(0, k1.LoadPublicKey(outBuf, size));
			Assert.Equal(TSBSSHKeyFormat.kfSSH1, k1.KeyFormat);
			Assert.Equal(key.FingerprintSHA256String, k1.FingerprintSHA256String);

			// the same key in the RFC 4716 envelope
			int n;
			string ietf = "---- BEGIN SSH2 PUBLIC KEY ----\r\nComment: \"a long \\\r\ncomment\"\r\n" + Lines(blob, out n) + "---- END SSH2 PUBLIC KEY ----\r\n";
			TElSSHKey k2 = new TElSSHKey();
			Assert.Equal(0, k2.LoadPublicKey(Ascii(ietf), ietf.Length));
			Assert.Equal(TSBSSHKeyFormat.kfIETF, k2.KeyFormat);
			Assert.Equal("\"a long comment\"", k2.Comment);
			Assert.Equal(key.FingerprintSHA256String, k2.FingerprintSHA256String);

			string bad = "ssh-rsa " + Convert.ToBase64String(blob, 0, 20) + " x";
			Assert.Equal(3330, new TElSSHKey().LoadPublicKey(Ascii(bad), bad.Length));
		}

		[Fact]
		public void EcdsaBlobNamesItsCurveAndKeepsThePoint()
		{
			using (ECDsa ec = ECDsa.Create(ECCurve.NamedCurves.nistP384))
			{
				ECParameters p = ec.ExportParameters(false);
				byte[] point = Cat(new byte[] { 4 }, p.Q.X, p.Q.Y);
				byte[] blob = Cat(SshString(Ascii("ecdsa-sha2-nistp384")), SshString(Ascii("nistp384")), SshString(point));
				string line = "ecdsa-sha2-nistp384 " + Convert.ToBase64String(blob);
				TElSSHKey key = new TElSSHKey();
				Assert.Equal(0, key.LoadPublicKey(Ascii(line), line.Length));
				Assert.Equal(2, key.Algorithm);
				Assert.Equal(1, key.CurveID);
				Assert.Equal(384, key.Bits);
				Assert.Equal(Unsigned(p.Q.X), Unsigned(key.ECCQX));
				Assert.Equal(Convert.ToBase64String(SHA256.HashData(blob)).TrimEnd('='), key.FingerprintSHA256String);
			}
		}

		static string PuttyV2(string comment, byte[] macKeyOverride)
		{
			byte[] pub = RsaBlob();
			byte[] priv = Cat(Mpint(Rsa.D), Mpint(Rsa.P), Mpint(Rsa.Q), Mpint(Rsa.InverseQ));
			byte[] macData = Cat(SshString(Ascii("ssh-rsa")), SshString(Ascii("none")), SshString(Encoding.UTF8.GetBytes(comment)), SshString(pub), SshString(priv));
			byte[] macKey = macKeyOverride ?? SHA1.HashData(Ascii("putty-private-key-file-mac-key"));
			string mac = Convert.ToHexString(HMACSHA1.HashData(macKey, macData)).ToLowerInvariant();
			int pl, vl;
			string pubLines = Lines(pub, out pl);
			string privLines = Lines(priv, out vl);
			return "PuTTY-User-Key-File-2: ssh-rsa\r\nEncryption: none\r\nComment: " + comment + "\r\nPublic-Lines: " + pl + "\r\n" + pubLines +
				"Private-Lines: " + vl + "\r\n" + privLines + "Private-MAC: " + mac + "\r\n";
		}

		[Fact]
		public void PuttyKeyFileLoadsAndItsMacIsChecked()
		{
			string ppk = PuttyV2("rsa-key-1", null);
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPrivateKey(Ascii(ppk), ppk.Length, ""));
			Assert.True(key.IsPrivate);
			Assert.Equal(TSBSSHKeyFormat.kfPuTTY, key.KeyFormat);
			Assert.Equal("rsa-key-1", key.Comment);
			Assert.Equal(Unsigned(Rsa.D), Unsigned(key.RSAPrivateExponent));
			Assert.Equal(Rsa.Modulus, Unsigned(key.RSAPublicModulus));

			string forged = PuttyV2("rsa-key-1", new byte[20]);
			Assert.Equal(3337, new TElSSHKey().LoadPrivateKey(Ascii(forged), forged.Length, ""));
			string cut = ppk.Substring(0, ppk.IndexOf("Private-Lines", StringComparison.Ordinal));
			Assert.Equal(3330, new TElSSHKey().LoadPrivateKey(Ascii(cut), cut.Length, ""));
		}

		[Fact]
		public void PemPrivateKeyRoundTripsThroughTheWriter()
		{
			string pem;
			using (RSA r = RSA.Create())
			{
				r.ImportParameters(Rsa);
				pem = r.ExportRSAPrivateKeyPem();
			}
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPrivateKey(Ascii(pem), pem.Length, ""));
			Assert.True(key.IsPrivate);
			Assert.Equal(Rsa.Modulus, Unsigned(key.RSAPublicModulus));

			byte[] buf = null;
			int size = 0;
			key.SavePrivateKey(ref buf, ref size, "");
			buf = new byte[size];
			Assert.Equal(0, key.SavePrivateKey(ref buf, ref size, ""));
			string written = Encoding.ASCII.GetString(buf, 0, size);
			Assert.StartsWith("-----BEGIN RSA PRIVATE KEY-----", written);
			using (RSA back = RSA.Create())
			{
				back.ImportFromPem(written);
				Assert.Equal(Rsa.D, back.ExportParameters(true).D);
			}
		}
	
		[Fact]
		public void SftpV3AttributesFollowTheDraftLayoutAndReadBack()
		{
			SBSftpCommon.TElSftpFileAttributes a = new SBSftpCommon.TElSftpFileAttributes();
			a.Size = 0x123456789L;
			a.UID = 1000;
			a.GID = 100;
			a.Permissions = 0x81A4; // regular file, 0644
			a.ATimeInt64 = 1700000000;
			a.MTimeInt64 = 1700000100;
			int e = a.AddExtendedAttribute();
			a[e].ExtType = Ascii("x@example.org");
			a[e].ExtData = new byte[] { 1, 2, 3 };
			a.IncludedAttributes = 1 | 8 | 16 | 32 | 64 | 128 | 4096;
			byte[] wire = a.SaveToBuffer(3);
			byte[] expected = Cat(new byte[] { 0x80, 0, 0, 0x0F }, new byte[] { 0, 0, 0, 1, 0x23, 0x45, 0x67, 0x89 },
				new byte[] { 0, 0, 3, 0xE8, 0, 0, 0, 100, 0, 0, 0x81, 0xA4 },
				new byte[] { 0x65, 0x53, 0xF1, 0x00, 0x65, 0x53, 0xF1, 0x64 }, new byte[] { 0, 0, 0, 1 },
				SshString(Ascii("x@example.org")), SshString(new byte[] { 1, 2, 3 }));
			Assert.Equal(expected, wire);

			SBSftpCommon.TElSftpFileAttributes b = new SBSftpCommon.TElSftpFileAttributes();
			byte[] packet = Cat(wire, new byte[] { 0xEE });
			Assert.Equal(wire.Length, b.LoadFromBuffer(packet, packet.Length, 3));
			Assert.Equal(a.Size, b.Size);
			Assert.Equal(1000, b.UID);
			Assert.Equal(100, b.GID);
			Assert.Equal(0x81A4u, b.Permissions);
			Assert.Equal(1700000100L, b.MTimeInt64);
			Assert.Equal(1, b.ExtendedAttributeCount);
			Assert.Equal(new byte[] { 1, 2, 3 }, b[0].ExtData);

			Assert.ThrowsAny<Exception>(() => b.LoadFromBuffer(wire, wire.Length - 2, 3));
		}

		[Fact]
		public void SftpV6AttributesRoundTripAndOlderVersionsRefuseV6Fields()
		{
			SBSftpCommon.TElSftpFileAttributes a = new SBSftpCommon.TElSftpFileAttributes();
			a.FileTypeByte = 1;
			a.Size = 4096;
			a.AllocationSize = 8192;
			a.Owner = Ascii("alice");
			a.Group = Ascii("staff");
			a.Permissions = 0x1A4;
			a.MTimeInt64 = 1700000000;
			a.MTimeMS = 500000000;
			a.LinkCount = 3;
			a.MimeType = "text/plain";
			a.UntranslatedName = "notes.txt";
			a.TextHint = SBSftpCommon.TSBSftpTextHint.thKnownText;
			a.IncludedAttributes = 1 | 2 | 4 | 32 | 128 | 512 | 16384 | 65536 | 131072 | 262144 | 32768;
			byte[] wire = a.SaveToBuffer(6);

			SBSftpCommon.TElSftpFileAttributes b = new SBSftpCommon.TElSftpFileAttributes();
			Assert.Equal(wire.Length, b.LoadFromBuffer(wire, wire.Length, 6));
			Assert.Equal(1, b.FileTypeByte);
			Assert.Equal(4096L, b.Size);
			Assert.Equal(8192L, b.AllocationSize);
			Assert.Equal(Ascii("alice"), b.Owner);
			Assert.Equal(Ascii("staff"), b.Group);
			Assert.Equal(1700000000L, b.MTimeInt64);
			Assert.Equal(500000000u, b.MTimeMS);
			Assert.Equal(3u, b.LinkCount);
			Assert.Equal("text/plain", b.MimeType);
			Assert.Equal("notes.txt", b.UntranslatedName);
			Assert.Equal(SBSftpCommon.TSBSftpTextHint.thKnownText, b.TextHint);
			Assert.Equal(a.IncludedAttributes, b.IncludedAttributes);

			// the same packet read as version 4: text hint, MIME type, link count are version 6 fields
			Assert.Throws<SBSftpCommon.EElSFTPError>(() => new SBSftpCommon.TElSftpFileAttributes().LoadFromBuffer(wire, wire.Length, 4));
		}
	
		[Fact]
		public void SftpV6TextHintAloneReadsNoAbsentFields()
		{
			// flags SIZE | TEXT_HINT, type byte, size, hint byte: nothing else follows
			byte[] wire = Cat(new byte[] { 0, 0, 0x08, 0x01, 1 }, new byte[] { 0, 0, 0, 0, 0, 0, 0x10, 0 }, new byte[] { 1 });
			SBSftpCommon.TElSftpFileAttributes b = new SBSftpCommon.TElSftpFileAttributes();
			Assert.Equal(wire.Length, b.LoadFromBuffer(wire, wire.Length, 6));
			Assert.Equal(4096L, b.Size);
			Assert.True(b.IsAttributeIncluded(SBSftpCommon.__Global.saTextHint));
			Assert.False(b.IsAttributeIncluded(SBSftpCommon.__Global.saMimeType));
			Assert.Equal(wire, b.SaveToBuffer(6));
		}

		[Fact]
		public void SftpTimeSetFromDateTimeKeepsItsSecond()
		{
			SBSftpCommon.TElSftpFileAttributes a = new SBSftpCommon.TElSftpFileAttributes();
			// 1700000001 seconds after 1970, whole and with 750 ms
			foreach (int ms in new int[] { 0, 750 })
			{
				a.MTime = new DateTime(2023, 11, 14, 22, 13, 21, ms);
				long ns = a.MTimeInt64 * 1000000000L + a.MTimeMS;
				Assert.InRange(ns, 1700000001000000000L + ms * 1000000L - 1000, 1700000001000000000L + ms * 1000000L + 1000);
			}
		}

		[Fact]
		public void Ed448KeyInTheSsh2EnvelopeLoadsAsEd448()
		{
			byte[] pub = new byte[57];
			pub[0] = 7;
			byte[] blob = Cat(SshString(Ascii("ssh-ed448")), SshString(pub));
			int n;
			string ietf = "---- BEGIN SSH2 PUBLIC KEY ----\r\n" + Lines(blob, out n) + "---- END SSH2 PUBLIC KEY ----\r\n";
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPublicKey(Ascii(ietf), ietf.Length));
			Assert.Equal(13, key.CurveID);
		}

		[Fact]
		public void SftpServerStartsOnlyBehindTheLicenceCheck()
		{
			SBSftpServer.TElSFTPServer server = new SBSftpServer.TElSFTPServer();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => server.Open());
		}
	
		static byte[] U32(uint v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static string Armor(string begin, byte[] body, string end, string headers)
		{
			string b64 = Convert.ToBase64String(body);
			StringBuilder sb = new StringBuilder(begin + "\n" + headers);
			for (int i = 0; i < b64.Length; i += 70)
				sb.Append(b64, i, Math.Min(70, b64.Length - i)).Append('\n');
			return sb.Append(end).Append('\n').ToString();
		}

		static byte[] OpenSshV1(uint check1, uint check2)
		{
			byte[] priv = Cat(U32(check1), U32(check2), SshString(Ascii("ssh-rsa")), Mpint(Rsa.Modulus), Mpint(Rsa.Exponent),
				Mpint(Rsa.D), Mpint(Rsa.InverseQ), Mpint(Rsa.P), Mpint(Rsa.Q), SshString(Ascii("me@box")));
			List<byte> padded = new List<byte>(priv);
			for (byte k = 1; padded.Count % 8 != 0; k++) padded.Add(k);
			return Cat(Ascii("openssh-key-v1"), new byte[] { 0 }, SshString(Ascii("none")), SshString(Ascii("none")), SshString(new byte[0]),
				U32(1), SshString(RsaBlob()), SshString(padded.ToArray()));
		}

		[Fact]
		public void OpenSshV1PrivateKeyLoadsThroughItsArmor()
		{
			string file = Armor("-----BEGIN OPENSSH PRIVATE KEY-----", OpenSshV1(0xDEADBEEF, 0xDEADBEEF), "-----END OPENSSH PRIVATE KEY-----", "");
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPrivateKey(Ascii(file), file.Length, ""));
			Assert.True(key.IsPrivate);
			Assert.Equal(TSBSSHKeyFormat.kfOpenSSH2, key.KeyFormat);
			Assert.Equal("me@box", key.Comment);
			Assert.Equal(Unsigned(Rsa.D), Unsigned(key.RSAPrivateExponent));
			Assert.Equal(Convert.ToBase64String(SHA256.HashData(RsaBlob())).TrimEnd('='), key.FingerprintSHA256String);

			// check integers that differ mean a wrong password; so does a password for a plain file
			string bad = Armor("-----BEGIN OPENSSH PRIVATE KEY-----", OpenSshV1(0xDEADBEEF, 0xDEADBEEE), "-----END OPENSSH PRIVATE KEY-----", "");
			Assert.Equal(3337, new TElSSHKey().LoadPrivateKey(Ascii(bad), bad.Length, ""));
			Assert.Equal(3337, new TElSSHKey().LoadPrivateKey(Ascii(file), file.Length, "secret"));
		}

		static byte[] SshComMpint(byte[] v)
		{
			byte[] u = Unsigned(v);
			System.Numerics.BigInteger b = new System.Numerics.BigInteger(u, true, true);
			return Cat(U32((uint)b.GetBitLength()), u);
		}

		static string SshComFile(string passphrase)
		{
			byte[] fields = Cat(SshComMpint(Rsa.Exponent), SshComMpint(Rsa.D), SshComMpint(Rsa.Modulus), SshComMpint(Rsa.InverseQ),
				SshComMpint(Rsa.P), SshComMpint(Rsa.Q));
			byte[] data = Cat(U32((uint)fields.Length), fields);
			string cipher = "none";
			if (passphrase != null)
			{
				cipher = "3des-cbc";
				List<byte> pad = new List<byte>(data);
				while (pad.Count % 8 != 0) pad.Add(0);
				byte[] p = Ascii(passphrase);
				byte[] h1 = MD5.HashData(p);
				byte[] h2 = MD5.HashData(Cat(p, h1));
				using (TripleDES des = TripleDES.Create())
				{
					des.Key = Cat(h1, h2).AsSpan(0, 24).ToArray();
					data = des.EncryptCbc(pad.ToArray(), new byte[8], PaddingMode.None);
				}
			}
			byte[] rest = Cat(SshString(Ascii("if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}")), SshString(Ascii(cipher)), SshString(data));
			byte[] blob = Cat(U32(0x3f6ff9eb), U32((uint)(rest.Length + 8)), rest);
			return Armor("---- BEGIN SSH2 ENCRYPTED PRIVATE KEY ----", blob, "---- END SSH2 ENCRYPTED PRIVATE KEY ----", "Comment: \"rsa-key\"\n");
		}

		[Fact]
		public void SshComPrivateKeyLoadsPlainAndTripleDesEncrypted()
		{
			string plain = SshComFile(null);
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPrivateKey(Ascii(plain), plain.Length, ""));
			Assert.True(key.IsPrivate);
			Assert.Equal(TSBSSHKeyFormat.kfIETF, key.KeyFormat);
			Assert.Equal("\"rsa-key\"", key.Comment);
			Assert.Equal(Rsa.Modulus, Unsigned(key.RSAPublicModulus));

			string enc = SshComFile("pass phrase");
			TElSSHKey k2 = new TElSSHKey();
			Assert.Equal(0, k2.LoadPrivateKey(Ascii(enc), enc.Length, "pass phrase"));
			Assert.Equal(Unsigned(Rsa.D), Unsigned(k2.RSAPrivateExponent));
			// a wrong passphrase leaves undecodable data: an error code
			Assert.NotEqual(0, new TElSSHKey().LoadPrivateKey(Ascii(enc), enc.Length, "wrong"));
		}
	
		[Fact]
		public void PublicKeySubsystemServerAnswersVersionAndRefusesUnknownRequests()
		{
			SBSSHPubKeyServer.TElSSHPublicKeyServer server = new SBSSHPubKeyServer.TElSSHPublicKeyServer();
			Queue<byte> input = new Queue<byte>();
			List<byte[]> sent = new List<byte[]>();
			server.OnReceive += delegate (object sender, ref byte[] buffer, int maxSize, ref int written)
			{
				written = 0;
				while (written < maxSize && input.Count > 0)
					buffer[written++] = input.Dequeue();
			};
			server.OnSend += delegate (object sender, byte[] buffer, int offset, int size)
			{
				sent.Add(buffer.AsSpan(offset, size).ToArray());
			};
			server.Open();
			foreach (byte b in SshString(Cat(SshString(Ascii("version")), U32(2)))) input.Enqueue(b);
			server.DataAvailable();
			Assert.Equal(SshString(Cat(SshString(Ascii("version")), U32(2))), sent[0]);
			Assert.Equal(2, server.Version);

			foreach (byte b in SshString(SshString(Ascii("frobnicate")))) input.Enqueue(b);
			server.DataAvailable();
			Assert.Equal(SshString(Cat(SshString(Ascii("status")), U32(8), SshString(new byte[0]), SshString(new byte[0]))), sent[1]);
		}
	
		class LoopConnection : SBSSHCommon.TElSSHTunnelConnection
		{
			public readonly System.Collections.Concurrent.BlockingCollection<byte[]> Sent = new System.Collections.Concurrent.BlockingCollection<byte[]>();
			public override void SendData(byte[] Buffer) { SendData(Buffer, 0, Buffer.Length); }
			public override void SendData(byte[] Buffer, int Offset, int Size) { Sent.Add(Buffer.AsSpan(Offset, Size).ToArray()); }
			public override void SendData(byte[] B1, int O1, int S1, byte[] B2, int O2, int S2) { SendData(B1, O1, S1); SendData(B2, O2, S2); }
			public override void SendExtendedData(byte[] Buffer) { }
			public override void SendExtendedData(byte[] Buffer, int Offset, int Size) { }
			public void Receive(byte[] data) { DoData(data); }
			public void RemoteClose() { DoClose(SBSSHCommon.TSSHCloseType.ctReturn); }
			public void Attach(SBSSHCommon.TElSSHClass Owner) { SetParent(Owner); }
		}

		class RecordingSSH : SBSSHCommon.TElSSHClass
		{
			public volatile bool TunnelClosed;
			protected override void ConnectTunnel(SBSSHCommon.TElCustomSSHTunnel Tunnel, object Data = null, SBSSHCommon.TElCustomSSHTunnelParams Params = null) { }
			protected override void CancelTunnel(SBSSHCommon.TElCustomSSHTunnel Tunnel) { }
			protected override void CloseTunnel(SBSSHCommon.TElSSHTunnelConnection Tunnel, bool FlushCachedData = false) { TunnelClosed = true; }
			protected override void SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size) { }
			protected override void SendTunnelSignal(uint RemoteChannel, byte[] Signal) { }
			protected override void SendTunnelEOF(uint RemoteChannel) { }
			protected override void SendTerminalResize(uint RemoteChannel, int Cols, int Rows, int Width, int Height) { }
		}

		[Fact]
		public void PublicKeySubsystemHandlerServesItsChannelOnItsOwnThread()
		{
			LoopConnection conn = new LoopConnection();
			SBSSHPubKeyHandler.TElPublicKeySSHSubsystemHandler handler = new SBSSHPubKeyHandler.TElPublicKeySSHSubsystemHandler(conn, false);
			byte[] request = SshString(Cat(SshString(Ascii("version")), U32(2)));
			// the packet arrives split over two channel data messages
			conn.Receive(request.AsSpan(0, 6).ToArray());
			System.Threading.Thread.Sleep(150); // the handler sees the first part alone
			conn.Receive(request.AsSpan(6).ToArray());
			byte[] reply;
			Assert.True(conn.Sent.TryTake(out reply, 5000));
			Assert.Equal(request, reply);
			conn.RemoteClose();
			Assert.False(handler.Connected);
		}
	
		[Fact]
		public void ForwardingHandlerCopiesBetweenChannelAndSocket()
		{
			System.Net.Sockets.TcpListener peer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			peer.Start();
			SBSocket.TElSocket socket = new SBSocket.TElSocket();
			try
			{
				socket.Address = "127.0.0.1";
				socket.Port = ((System.Net.IPEndPoint)peer.LocalEndpoint).Port;
				Assert.Equal(0, socket.Connect(5000));
				using (System.Net.Sockets.TcpClient remote = peer.AcceptTcpClient())
				{
					System.Net.Sockets.NetworkStream rs = remote.GetStream();
					rs.ReadTimeout = 5000;
					LoopConnection conn = new LoopConnection();
					SBSSHForwardingHandlers.TElBuiltinServerTCPForwardingSSHSubsystemHandler handler =
						new SBSSHForwardingHandlers.TElBuiltinServerTCPForwardingSSHSubsystemHandler(conn, true);
					handler.Socket = socket;
					handler.Timeout = 1000;
					System.Threading.Tasks.Task run = System.Threading.Tasks.Task.Run(() => handler.Run());

					conn.Receive(Ascii("ping"));
					byte[] got = new byte[4];
					int n = 0;
					while (n < 4) n += rs.Read(got, n, 4 - n);
					Assert.Equal("ping", Encoding.ASCII.GetString(got));

					rs.Write(Ascii("pong"), 0, 4);
					byte[] back;
					Assert.True(conn.Sent.TryTake(out back, 5000));
					Assert.Equal("pong", Encoding.ASCII.GetString(back));

					// the socket's peer goes away: the handler ends and closes the channel
					RecordingSSH owner = new RecordingSSH();
					conn.Attach(owner);
					remote.Close();
					Assert.True(run.Wait(5000));
					Assert.True(owner.TunnelClosed);
					Assert.False(handler.Connected);
				}
			}
			finally
			{
				peer.Stop();
			}
		}
	
		[Fact]
		public void PublicKeyClientRemoveWithAnUnwritableKeyLeavesTheClientFree()
		{
			SBSSHPubKeyClient.TElSSHPublicKeyClient client = new SBSSHPubKeyClient.TElSSHPublicKeyClient();
			TElSSHKey key = new TElSSHKey();
			key.Algorithm = 2;
			key.CurveID = 99; // no curve has this number: the blob cannot be written
			Exception first = Assert.ThrowsAny<Exception>(() => client.Remove(key));
			Exception second = Assert.ThrowsAny<Exception>(() => client.Remove(key));
			Assert.Equal(first.GetType(), second.GetType());
			Assert.NotEqual("Component is busy", second.Message);
		}
	}
}
