using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using SBSSHKeyStorage;
using SBSimpleSSHServer;
using SBSimpleSFTPServer;
using SBKMIPServerTransports;
using C = SBKMIPConstants.__Global;

namespace NSoftware.Tests
{
	public class KmipServerSshServerTests
	{
		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static TElSimpleSFTPServer StartServer(List<TElSimpleSSHServerSessionThread> sessions, ManualResetEventSlim gone)
		{
			string pem = RSA.Create(2048).ExportRSAPrivateKeyPem();
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPrivateKey(Encoding.ASCII.GetBytes(pem), pem.Length, ""));
			TElSSHMemoryKeyStorage keys = new TElSSHMemoryKeyStorage(null);
			keys.Add(key);
			TElSimpleSFTPServer server = new TElSimpleSFTPServer(null);
			server.Host = "127.0.0.1";
			server.Port = FreePort();
			server.KeyStorage = keys;
			server.OnNewConnection += (s, t) => { lock (sessions) sessions.Add(t); };
			server.OnDisconnect += s => gone.Set();
			server.Open();
			return server;
		}

		static string ReadLine(NetworkStream ns)
		{
			List<byte> line = new List<byte>();
			int b;
			while ((b = ns.ReadByte()) >= 0 && b != '\n')
				line.Add((byte)b);
			return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
		}

		static byte[] ReadExactly(NetworkStream ns, int n)
		{
			byte[] buf = new byte[n];
			for (int got = 0; got < n;)
			{
				int r = ns.Read(buf, got, n - got);
				Assert.True(r > 0);
				got += r;
			}
			return buf;
		}

		[Fact]
		public void SimpleSftpServer_SessionOnLoopbackRunsTheSshServerAndEndsWithThePeer()
		{
			var sessions = new List<TElSimpleSSHServerSessionThread>();
			var gone = new ManualResetEventSlim();
			TElSimpleSFTPServer server = StartServer(sessions, gone);
			try
			{
				using (TcpClient c = new TcpClient())
				{
					c.Connect(IPAddress.Loopback, server.Port);
					c.ReceiveTimeout = 10000;
					NetworkStream ns = c.GetStream();
					Assert.StartsWith("SSH-2.0-", ReadLine(ns));
					byte[] hello = Encoding.ASCII.GetBytes("SSH-2.0-LoopbackProbe_1.0\r\n");
					ns.Write(hello, 0, hello.Length);

					// the server's KEXINIT: plain binary packet, message 20, cookie, name-lists
					byte[] head = ReadExactly(ns, 4);
					int len = head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3];
					byte[] packet = ReadExactly(ns, len);
					Assert.Equal(20, packet[1]);
					int o = 2 + 16;
					string[] lists = new string[2];
					for (int i = 0; i < 2; i++)
					{
						int n = packet[o] << 24 | packet[o + 1] << 16 | packet[o + 2] << 8 | packet[o + 3];
						lists[i] = Encoding.ASCII.GetString(packet, o + 4, n);
						o += 4 + n;
					}
					Assert.Contains("ecdh-sha2-nistp256", lists[0].Split(','));
					Assert.Contains("rsa-sha2-256", lists[1].Split(','));

					// one session, listed under its id, reporting the client's address
					TElSimpleSFTPServerSessionThread t = Assert.IsType<TElSimpleSFTPServerSessionThread>(Assert.Single(sessions));
					Assert.Equal(SBSimpleSFTPServer.__Global.DefaultRemainingAuthTypes, t.RemainingAuthTypes);
					Assert.True(t.SSHServer.AllowedSubsystems.IndexOf("sftp") >= 0);
					var ids = new SBStringList.TElStringList();
					server.ListClients(ids);
					Assert.Equal(t.SessionId.ToString(), ids[0]);
					var info = new TElSimpleSSHServerConnectionInfo();
					server.GetConnectionInfo(t.SessionId, info);
					Assert.Equal("127.0.0.1", info.Address);
					Assert.Equal(((IPEndPoint)c.Client.LocalEndPoint).Port, info.Port);
					Assert.ThrowsAny<Exception>(() => server.GetConnectionInfo(t.SessionId + 1, info));
				}
				// the peer went away: the session ends and leaves the list
				Assert.True(gone.Wait(10000));
				Assert.Equal(0, server.SessionCount);
			}
			finally
			{
				server.Close();
			}
			Assert.False(server.Active);
		}

		[Fact]
		public void SimpleSftpServer_LibraryClientStopsAtTheLicenceCheck()
		{
			var sessions = new List<TElSimpleSSHServerSessionThread>();
			TElSimpleSFTPServer server = StartServer(sessions, new ManualResetEventSlim());
			try
			{
				var client = new SBSimpleSftp.TElSimpleSFTPClient();
				client.Address = "127.0.0.1";
				client.Port = server.Port;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Open());
				Assert.Throws<SBBaseClasses.ESecureBlackboxError>(() => server.KeyStorage = null);
			}
			finally
			{
				server.Close();
			}
		}

		[Fact]
		public void SimpleSftpSession_PathsStayUnderTheRoot()
		{
			Assert.Equal("/", TElSimpleSFTPServerSessionThread.NormalizePath(""));
			Assert.Equal("/a/c", TElSimpleSFTPServerSessionThread.NormalizePath("a/./b/../c/"));
			Assert.Equal("/etc/passwd", TElSimpleSFTPServerSessionThread.NormalizePath("/../../etc/passwd"));
			Assert.Equal("/x/y", TElSimpleSFTPServerSessionThread.NormalizePath("\\x\\y"));
		}

		// the HTTP server transport's server listens on loopback only
		sealed class LoopbackKmipTransport : TElKMIPHTTPServerTransport
		{
			public LoopbackKmipTransport() { FServer.Host = "127.0.0.1"; }
		}

		[Fact]
		public void KmipClientCreateToLoopbackServerStopsAtTheLicenceCheck()
		{
			var msg = new SBKMIPMessage.TElKMIPRequestMessage(1, 2);
			var create = (SBKMIPOperations.TElKMIPCreateRequest)msg[msg.AddBatchItem(C.SB_KMIP_OPERATION_CREATE)];
			create.ObjectType = C.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY;
			create.TemplateAttribute.AddCryptographicAlgorithm(3);
			create.TemplateAttribute.AddCryptographicLength(256);
			create.TemplateAttribute.AddCryptographicUsageMask(0x0C);
			create.TemplateAttribute.AddName("key-1", C.SB_KMIP_NAME_TYPE_TEXT);
			var node = new SBKMIPEncodingCommon.TElKMIPNode();
			msg.SaveToNode(node);
			byte[] bytes = null;
			new SBKMIPMessageEncoding.TElKMIPTTLVEncoder().Encode(node, ref bytes);

			int received = 0;
			var server = new LoopbackKmipTransport();
			server.OnRequestReceived += (id, request, response) => Interlocked.Increment(ref received);
			int port = FreePort();
			server.Start(port);
			try
			{
				var client = new SBKMIPTransports.TElKMIPHTTPTransport();
				client.Host = "127.0.0.1";
				client.Port = port;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.PerformRequest(new System.IO.MemoryStream(bytes)));
				Assert.Equal(0, received);
			}
			finally
			{
				server.Stop();
			}
		}

		// reaches the session's auth handlers the way its SSH server calls them
		sealed class AuthProbe : TElSimpleSSHServerSessionThread
		{
			public AuthProbe(TElSimpleSSHServer owner) { FOwner = owner; }
			public bool Password(string user, string password)
			{
				bool accept = false, change = false;
				HandleAuthPassword(null, user, password, ref accept, ref change);
				return accept;
			}
			public bool Key(string user, TElSSHKey key)
			{
				bool accept = false;
				HandleAuthPublicKey(null, user, key, ref accept);
				return accept;
			}
		}

		[Fact]
		public void SimpleSshSession_ChecksLoginsAgainstUsersThenTheHandler()
		{
			string pem = RSA.Create(2048).ExportRSAPrivateKeyPem();
			TElSSHKey key = new TElSSHKey();
			Assert.Equal(0, key.LoadPrivateKey(Encoding.ASCII.GetBytes(pem), pem.Length, ""));
			var server = new TElSimpleSSHServer(null);
			server.Users.AddSSHUser("alice", "secret", null);
			server.Users.AddSSHUser("keyonly", "", key);
			var probe = new AuthProbe(server);
			Assert.True(probe.Password("alice", "secret"));
			Assert.False(probe.Password("alice", "wrong"));
			Assert.False(probe.Password("nobody", "secret"));
			Assert.False(probe.Password("keyonly", ""));
			Assert.True(probe.Key("keyonly", key));
			Assert.False(probe.Key("alice", key));

			object sender = null;
			server.OnAuthPassword += (object s, string u, string p, ref bool accept, ref bool change) => { sender = s; accept = u == "bob"; };
			Assert.True(probe.Password("bob", "any"));
			Assert.False(probe.Password("alice", "secret"));
			Assert.Same(probe, sender);
		}
	}
}
