using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using SBSftp;
using SBSftpCommon;
using SBSocket;
using SBSSHCommon;
using SBSSHForwarding;

namespace NSoftware.Tests
{
	public class SftpFtpsTests
	{
		// The client's receive path is protected: a subclass feeds it channel data without the
		// licence-gated Open.
		sealed class SftpPeer : TElSftpClient
		{
			public readonly List<string> Events = new List<string>();

			public SftpPeer()
			{
				OnError += (s, code, comment) => Events.Add("error " + code + " " + comment);
			}

			public void Feed(byte[] data) => HandleTunnelConnectionData(null, data);

			public void Pending(uint id, int type) =>
				FRequests.Add(new TSBSftpRequestInfo { Id = id, Request = (uint)type });
		}

		static byte[] Packet(byte type, params byte[][] fields)
		{
			var body = new List<byte> { type };
			foreach (var f in fields)
				body.AddRange(f);
			return U32((uint)body.Count).Concat(body).ToArray();
		}

		static byte[] U32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

		static byte[] Str(string s) => U32((uint)Encoding.UTF8.GetByteCount(s)).Concat(Encoding.UTF8.GetBytes(s)).ToArray();

		[Fact]
		public void SftpClient_ReassemblesPacketsSplitAcrossChannelData()
		{
			var c = new SftpPeer();
			c.Pending(5, SBSftpCommon.__Global.SSH_FXP_REALPATH);
			byte[] status = Packet(101, U32(5), U32(2), Str("No such file"), Str(""));
			byte[] next = Packet(101, U32(6), U32(4), Str("Failure"), Str(""));
			c.Feed(status.Take(3).ToArray());
			c.Feed(status.Skip(3).Take(9).ToArray());
			Assert.Empty(c.Events);

			// the rest of the first STATUS and the head of the next in one piece
			c.Feed(status.Skip(12).Concat(next.Take(6)).ToArray());
			Assert.Equal(new[] { "error 2 No such file" }, c.Events);

			c.Pending(6, SBSftpCommon.__Global.SSH_FXP_REMOVE);
			c.Feed(next.Skip(6).ToArray());
			Assert.Equal("error 4 Failure", c.Events.Last());

			// a zero length is no packet
			c.Feed(U32(0));
			Assert.StartsWith("error 101", c.Events.Last());
		}

		[Fact]
		public void SftpClient_OpenIsLicenceGated()
		{
			var c = new TElSftpClient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Open());
		}

		[Fact]
		public void SftpClient_TakesExtendedPropertiesAsACopy()
		{
			var c = new TElSftpClient();
			var props = new TElSftpExtendedProperties { DesiredAccess = 7, AutoAdjustDesiredAccess = false };
			props.NewlineExtension = new TElSftpNewlineExtension { Newline = new byte[] { 13, 10 } };
			props.NewlineAvailable = true;
			c.ExtendedProperties = props;
			Assert.Equal(7u, c.ExtendedProperties.DesiredAccess);
			Assert.True(c.ExtendedProperties.NewlineAvailable);
			Assert.Equal(new byte[] { 13, 10 }, c.ExtendedProperties.NewlineExtension.Newline);
			Assert.NotSame(props.NewlineExtension, c.ExtendedProperties.NewlineExtension);

			// properties without any extension data replace those that have some
			c.ExtendedProperties = new TElSftpExtendedProperties();
			Assert.False(c.ExtendedProperties.NewlineAvailable);
			Assert.True(c.ExtendedProperties.AutoAdjustDesiredAccess);
		}

		sealed class DynamicConn : TElSSHForwardedConnection
		{
			public DynamicConn(TElSSHForwardingSession s, TElLocalPortForwardSSHTunnel t) : base(s)
			{
				FUseDynamicForwarding = true;
				FDynForwardingTunnel = t;
			}
		}

		sealed class FakeChannel : TElSSHTunnelConnection
		{
			public readonly MemoryStream Sent = new MemoryStream();
			public void Push(string s) => DoData(Encoding.ASCII.GetBytes(s));
			public override void SendData(byte[] b) => SendData(b, 0, b.Length);
			public override void SendData(byte[] b, int o, int n) { lock (Sent) Sent.Write(b, o, n); }
			public override void SendData(byte[] b1, int o1, int n1, byte[] b2, int o2, int n2) { SendData(b1, o1, n1); SendData(b2, o2, n2); }
			public override void SendExtendedData(byte[] b) { }
			public override void SendExtendedData(byte[] b, int o, int n) { }
			public string Text { get { lock (Sent) return Encoding.ASCII.GetString(Sent.ToArray()); } }
		}

		// a TElSocket joined to a plain socket over 127.0.0.1
		static (TElSocket, NetworkStream) SocketPair()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var el = new TElSocket { Address = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
			Assert.Equal(0, el.Connect(5000));
			var peer = listener.AcceptTcpClient();
			listener.Stop();
			var stream = peer.GetStream();
			stream.ReadTimeout = 5000;
			return (el, stream);
		}

		static byte[] ReadN(Stream s, int n)
		{
			var b = new byte[n];
			int got = 0;
			while (got < n)
			{
				int r = s.Read(b, got, n - got);
				if (r == 0)
					break;
				got += r;
			}
			return b.Take(got).ToArray();
		}

		[Fact]
		public void Forwarding_PumpsSocketAndChannelAndFlushesOnChannelClose()
		{
			var session = new TElSSHLocalPortForwardingSession(new TElSSHLocalPortForwarding());
			var (el, peer) = SocketPair();
			var channel = new FakeChannel();
			var conn = new TElSSHForwardedConnection(session) { Socket = el, Connection = channel };
			conn.Resume();

			peer.Write(Encoding.ASCII.GetBytes("hello"));
			for (int i = 0; i < 1000 && channel.Text != "hello"; i++)
				Thread.Sleep(10);
			Assert.Equal("hello", channel.Text);

			channel.Push("world");
			Assert.Equal("world", Encoding.ASCII.GetString(ReadN(peer, 5)));

			channel.Push("bye");
			conn.ConnClosed();
			Assert.Equal("bye", Encoding.ASCII.GetString(ReadN(peer, 4))); // then end of stream
		}

		[Fact]
		public void Forwarding_Socks5RequestOpensChannelToTheAskedDestination()
		{
			var owner = new TElSSHLocalPortForwarding();
			string asked = null;
			owner.OnConnectionSocksConnect += (object s, TElSSHForwardedConnection c, string host, int port, ref bool allow) => asked = host + ":" + port;
			var session = new TElSSHLocalPortForwardingSession(owner);
			// the tunnel is in no SSH session: its open fails (701) and the connection hears of it
			var tunnel = new TElLocalPortForwardSSHTunnel();
			var errors = new List<int>();
			tunnel.OnError = (s, e, d) => { errors.Add(e); ((TElSSHForwardedConnection)d).ConnClosed(); };
			var (el, peer) = SocketPair();
			new DynamicConn(session, tunnel) { Socket = el }.Resume();

			peer.Write(new byte[] { 5, 2, 2, 0 }); // offers user/password and none
			Assert.Equal(new byte[] { 5, 0 }, ReadN(peer, 2));
			var host = Encoding.ASCII.GetBytes("example.test");
			peer.Write(new byte[] { 5, 1, 0, 3, (byte)host.Length }.Concat(host).Concat(new byte[] { 1, 0xBB }).ToArray());
			Assert.Equal(new byte[] { 5, 5, 0, 1, 0, 0, 0, 0, 0, 0 }, ReadN(peer, 10)); // refused
			Assert.Equal("example.test:443", asked);
			Assert.Equal("example.test", tunnel.ToHost);
			Assert.Equal(443, tunnel.ToPort);
			Assert.Equal(new[] { 701 }, errors);
			Assert.Empty(ReadN(peer, 1));
		}

		sealed class PubKeyPeer : SBSSHPubKeyClient.TElSSHPublicKeyClient
		{
			public readonly List<string> Events = new List<string>();

			public PubKeyPeer()
			{
				OnOpenConnection += s => Events.Add("open");
				OnStatus += (s, status, descr, tag) => Events.Add("status " + status + " " + descr + "/" + tag);
			}

			public void Feed(byte[] data) => HandleTunnelConnectionData(null, data);
		}

		[Fact]
		public void PublicKeyClient_FramesRfc4819MessagesAcrossChannelData()
		{
			var c = new PubKeyPeer();
			byte[] version = U32(4 + 7 + 4).Concat(Str("version")).Concat(U32(2)).ToArray();
			byte[] status = Str("status").Concat(U32(6)).Concat(Str("present")).Concat(Str("en")).ToArray();
			byte[] all = version.Concat(U32((uint)status.Length)).Concat(status).ToArray();
			c.Feed(all.Take(5).ToArray());
			Assert.Empty(c.Events);
			c.Feed(all.Skip(5).Take(version.Length).ToArray()); // rest of version, head of status
			Assert.Equal(new[] { "open" }, c.Events);
			c.Feed(all.Skip(5 + version.Length).ToArray());
			Assert.Equal(new[] { "open", "status 6 present/en" }, c.Events);
		}

		static byte[] Wrap(byte[] body, SBDataStorageUtils.TSBProtectedObjectMetadataLocation loc, byte[] meta, string trailer = null, string tailMeta = null)
		{
			var up = new SBDataStorageUtils.TElProtectedObjectUploadStream(new MemoryStream(body), loc, 16, 1500, 32, meta, "meta-object");
			if (trailer != null)
				up.OnTrailerNeeded += (object sender, ref byte[] m) => m = Encoding.ASCII.GetBytes(trailer);
			if (tailMeta != null)
				up.OnMetadataNeeded += (object sender, ref byte[] m) => m = Encoding.ASCII.GetBytes(tailMeta);
			var outp = new MemoryStream();
			up.CopyTo(outp, 100);
			return outp.ToArray();
		}

		static (SBDataStorageUtils.TElProtectedObjectReader, byte[]) Unwrap(byte[] wrapped, int chunk)
		{
			var dest = new MemoryStream();
			var r = new SBDataStorageUtils.TElProtectedObjectReader(dest);
			for (int i = 0; i < wrapped.Length; i += chunk)
				r.Write(wrapped, i, Math.Min(chunk, wrapped.Length - i));
			r.FlushCachedData();
			return (r, dest.ToArray());
		}

		[Fact]
		public void ProtectedObject_UploadLayoutReadsBackInAnyChunking()
		{
			var body = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
			var meta = Encoding.ASCII.GetBytes("front-metadata");

			byte[] w = Wrap(body, SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlBeginning, meta, trailer: "trailer!");
			Assert.Equal(38 + 18 + 1500 + 32, w.Length); // prefix grown to hold length + metadata
			foreach (int chunk in new[] { 1, 7, 4096 })
			{
				var (r, got) = Unwrap(w, chunk);
				Assert.Equal(body, got);
				Assert.Equal(meta, r.Metadata);
				Assert.Equal("trailer!", Encoding.ASCII.GetString(r.Trailer));
				Assert.Equal(1000, r.ObjectSize);
				Assert.Equal(1500, r.MaxObjectSize);
			}

			var (r2, got2) = Unwrap(Wrap(body, SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlEnd, null, tailMeta: "tail"), 13);
			Assert.Equal(body, got2);
			Assert.Equal("tail", Encoding.ASCII.GetString(r2.Metadata));
			Assert.Equal(SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlEnd, r2.MetadataLocation);

			var (r3, _) = Unwrap(Wrap(body, SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlExternalObject, null), 5);
			Assert.Equal("meta-object", r3.ExternalMetadataObjectName);

			// data without the header mark passes through, also when shorter than a header
			Assert.Equal(body, Unwrap(body, 10).Item2);
			Assert.Equal(body.Take(20).ToArray(), Unwrap(body.Take(20).ToArray(), 3).Item2);

			Assert.Throws<SBDataStorageUtils.EElProtectedObjectUploadStreamError>(() =>
				new SBDataStorageUtils.TElProtectedObjectUploadStream(new MemoryStream(body), SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlUnknown, 16, 1500, 32, null, ""));
		}

		// A source that, like a network stream, hands out fewer bytes than asked for.
		sealed class TrickleStream : MemoryStream
		{
			public TrickleStream(byte[] Data) : base(Data) { }
			public override int Read(byte[] Buffer, int Offset, int Count) => base.Read(Buffer, Offset, Math.Min(Count, 7));
		}

		[Fact]
		public void ProtectedObject_UploadFromAShortReadingSourceKeepsTheBody()
		{
			var body = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
			var up = new SBDataStorageUtils.TElProtectedObjectUploadStream(new TrickleStream(body), SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlBeginning, 16, 1500, 32, Encoding.ASCII.GetBytes("m"), "");
			var outp = new MemoryStream();
			up.CopyTo(outp, 100);
			Assert.Equal(38 + 16 + 1500 + 32, outp.Length);
			var (r, got) = Unwrap(outp.ToArray(), 64);
			Assert.Equal(body, got);
			Assert.Equal("m", Encoding.ASCII.GetString(r.Metadata));
		}

		[Fact]
		public void ProtectedObject_InfoByBlockReadsAndDownloadStream()
		{
			var body = Enumerable.Range(0, 3000).Select(i => (byte)(i % 251)).ToArray();
			var bigMeta = Enumerable.Range(0, 2500).Select(i => (byte)(i % 13)).ToArray(); // past one 2048-byte info block
			foreach (var (wrapped, meta) in new[] {
				(Wrap(body, SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlBeginning, bigMeta), bigMeta),
				(Wrap(body, SBDataStorageUtils.TSBProtectedObjectMetadataLocation.omlEnd, null, tailMeta: "tail"), Encoding.ASCII.GetBytes("tail")) })
			{
				foreach (var strategy in new[] { SBDataStorageUtils.TSBProtectedObjectReadStrategy.orsMinimizeBlockReads, SBDataStorageUtils.TSBProtectedObjectReadStrategy.orsMinimizeTraffic })
				{
					var r = new SBDataStorageUtils.TElProtectedObjectReader();
					long served = 0;
					r.OnReadBlock += (object sender, long offset, byte[] buf, int start, int max, ref int read, ref bool last) =>
					{
						read = (int)Math.Min(max, wrapped.Length - offset);
						System.Buffer.BlockCopy(wrapped, (int)offset, buf, start, read);
						last = offset + read >= wrapped.Length;
						served += read;
					};
					r.ReadObjectInfo(strategy);
					Assert.Equal(meta, r.Metadata);
					Assert.Equal(3000, r.ObjectSize);
					Assert.True(served <= 2048 + 8 + meta.Length); // an info block, then only the length and the field
				}

				var ds = new SBDataStorageUtils.TElProtectedObjectDownloadStream(null, false);
				var dest = new MemoryStream();
				byte[] seen = null;
				ds.OnOutputStreamNeeded += (object sender, ref Stream st) => st = dest;
				ds.OnMetadataReceived += (sender, m) => seen = m;
				new MemoryStream(wrapped).CopyTo(ds, 333);
				Assert.Equal(body, dest.ToArray());
				Assert.Equal(meta, seen);
			}
		}

		sealed class DsHandler : SBDataStorage.TElDefaultDataStorageSecurityHandler
		{
			public byte[] WrapKey(byte[] k) => AddChecksumToKey(k);
			public byte[] UnwrapKey(byte[] k) => ExtractKey(k);
			public byte[] WrapUserData(byte[] v) => AddChecksumToProtUserData(v);
			public byte[] UnwrapUserData(byte[] v) => CheckAndTrimChecksumFromProtUserData(v);
		}

		sealed class KeyHandler : SBDataStorage.TElDSEncryptedDataKeyProtectionHandler
		{
			public byte[] Raw(byte[] k, int alg) => GenerateRawEncryptionKey(k, alg);
		}

		[Fact]
		public void DataStorage_KeyChecksumsAndWrappingKey()
		{
			var h = new DsHandler();
			var key = Enumerable.Range(1, 40).Select(i => (byte)i).ToArray();
			var wrapped = h.WrapKey(key);
			Assert.Equal(key, h.UnwrapKey(wrapped));
			wrapped[3] ^= 1; // a wrong unwrap
			Assert.Throws<SBDataStorage.EElDataStorageSecurityHandlerError>(() => h.UnwrapKey(wrapped));
			var ud = Encoding.ASCII.GetBytes("user data");
			Assert.Equal(ud, h.UnwrapUserData(h.WrapUserData(ud)));
			Assert.Throws<SBDataStorage.EElDataStorageSecurityHandlerError>(() => h.UnwrapUserData(ud));

			var k = new KeyHandler();
			var secret = Encoding.ASCII.GetBytes("secret");
			Assert.Equal(32, k.Raw(secret, SBConstants.__Global.SB_ALGORITHM_CNT_AES256).Length);
			Assert.Equal(24, k.Raw(secret, SBConstants.__Global.SB_ALGORITHM_CNT_3DES).Length);
			Assert.Equal(k.Raw(secret, SBConstants.__Global.SB_ALGORITHM_CNT_AES256), k.Raw(secret, SBConstants.__Global.SB_ALGORITHM_CNT_AES256));
			Assert.NotEqual(k.Raw(secret, SBConstants.__Global.SB_ALGORITHM_CNT_AES256), k.Raw(Encoding.ASCII.GetBytes("secreT"), SBConstants.__Global.SB_ALGORITHM_CNT_AES256));
			Assert.Equal(System.Security.Cryptography.SHA256.HashData(new byte[] { 0, 0, 0, 1 }.Concat(secret).ToArray()), k.Raw(secret, SBConstants.__Global.SB_ALGORITHM_CNT_AES256));

			// wrapping the storage key goes through the licence-gated message encryptor
			k.EncryptionKey = secret;
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => k.SetKey(key));
		}
	}
}
