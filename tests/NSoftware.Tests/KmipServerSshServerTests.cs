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

				// closing the server ends a session that is still connected
				using (TcpClient c = new TcpClient())
				{
					c.Connect(IPAddress.Loopback, server.Port);
					c.ReceiveTimeout = 10000;
					Assert.StartsWith("SSH-2.0-", ReadLine(c.GetStream()));
					Assert.True(System.Threading.Tasks.Task.Run(() => server.Close()).Wait(15000));
					Assert.Equal(0, server.SessionCount);
				}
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

		[Fact]
		public void KmipAlgorithmMapsRoundTripAndPickTheKeyLengthVariant()
		{
			foreach (var (alg, bits) in new[] { (28674, 64), (28675, 192), (28677, 128), (28678, 192), (28679, 256), (28699, 256), (28694, 128), (28688, 128), (28691, 128), (28676, 128), (28673, 128) })
			{
				int len = bits;
				Assert.Equal(alg, SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(alg), ref len));
			}
			int zero = 0;
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES, ref zero));
			Assert.Equal(256, zero);
			int odd = 100;
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES, ref odd));
			Assert.Equal(-1, SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(SBConstants.__Global.SB_ALGORITHM_PK_RSA));

			foreach (int pk in new[] { 29697, 29698, 29701, 29703, 29704, 29705 })
				Assert.Equal(pk, SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(pk)));
			Assert.Equal(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RSA, SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(SBConstants.__Global.SB_ALGORITHM_PK_RSA));
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES));

			foreach (int h in new[] { 28931, 28930, 28929, 28935, 28932, 28933, 28934, 28937 })
				Assert.Equal(h, SBKMIPCommon.__Global.HashAlgorithmFromKMIP(SBKMIPCommon.__Global.KMIPHashAlgorithm(h)));
			Assert.Equal(C.SB_KMIP_HASHING_ALGORITHM_SHA256, SBKMIPCommon.__Global.KMIPHashAlgorithm(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256));
			Assert.Equal(C.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA256, SBKMIPCommon.__Global.KMIPHMACAlgorithm(SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256));
			Assert.Equal(-1, SBKMIPCommon.__Global.KMIPHashAlgorithm(SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256));
		}

		// calls the session's SFTP file handlers the way its SFTP server does
		sealed class SftpProbe : TElSimpleSFTPServerSessionThread
		{
			public SftpProbe(TElSimpleSFTPServer owner) { FOwner = owner; FSFTPServer = owner; }
			public object Open(string path, int modes, out int err)
			{
				object data = null; err = 0; string c = null;
				DoSFTPOpenFile(null, path, modes, 0, 0, new SBSftpCommon.TElSftpFileAttributes(), ref data, ref err, ref c);
				return data;
			}
			public int Write(object data, long offset, string text)
			{
				int err = 0; string c = null; byte[] b = Encoding.ASCII.GetBytes(text);
				DoSFTPWrite(null, data, offset, b, 0, b.Length, ref err, ref c);
				return err;
			}
			public string Read(object data, long offset, out int err)
			{
				byte[] b = new byte[64]; int n = 0; err = 0; string c = null;
				DoSFTPRead(null, data, offset, ref b, 0, b.Length, ref n, ref err, ref c);
				return Encoding.ASCII.GetString(b, 0, n);
			}
			public void Close(object data) { int err = 0; string c = null; DoSFTPCloseHandle(null, data, ref err, ref c); }
			public List<string> List(string path, out int err)
			{
				var names = new List<string>(); object data = null; err = 0; string c = null;
				var info = new SBSftpCommon.TElSftpFileInfo();
				DoSFTPFindFirst(null, path, ref data, info, ref err, ref c);
				while (err == 0)
				{
					names.Add(info.Name);
					DoSFTPFindNext(null, data, info, ref err, ref c);
				}
				int e2 = 0;
				DoSFTPFindClose(null, data, ref e2, ref c);
				return names;
			}
			public int Remove(string path) { int err = 0; string c = null; DoSFTPRemove(null, path, ref err, ref c); return err; }
		}

		[Fact]
		public void SimpleSftpSession_BuiltInFileHandlingUnderTheBaseDir()
		{
			string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sftp-base-dir-" + Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(root);
			try
			{
				var server = new TElSimpleSFTPServer(null);
				server.SFTPBaseDir = root;
				server.FileSystemAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
				var p = new SftpProbe(server);
				int err;

				// write|create; ".." cannot leave the base dir
				object h = p.Open("/../f.txt", 2 | 8, out err);
				Assert.Equal(0, err);
				Assert.Equal(0, p.Write(h, 0, "hello"));
				Assert.Equal(0, p.Write(h, 5, "!"));
				p.Close(h);
				Assert.Equal("hello!", System.IO.File.ReadAllText(System.IO.Path.Combine(root, "f.txt")));

				h = p.Open("/f.txt", 1, out err);
				Assert.Equal("llo!", p.Read(h, 2, out err));
				Assert.Equal(0, err);
				p.Read(h, 6, out err);
				Assert.Equal(1, err); // EOF
				p.Close(h);
				p.Open("/missing.txt", 1, out err);
				Assert.Equal(2, err);
				Assert.Equal(new List<string> { "f.txt" }, p.List("/", out err));
				Assert.Equal(1, err);

				server.ReadOnly = true;
				p.Open("/g.txt", 2 | 8, out err);
				Assert.Equal(3, err);
				Assert.Equal(3, p.Remove("/f.txt"));
				server.ReadOnly = false;
				server.OnSFTPBeforeRemove += (object s, string path, ref int action) => action = path.EndsWith("keep") ? 3 : 1;
				Assert.Equal(3, p.Remove("/keep"));
				Assert.Equal(0, p.Remove("/f.txt"));
				Assert.False(System.IO.File.Exists(System.IO.Path.Combine(root, "f.txt")));
			}
			finally
			{
				System.IO.Directory.Delete(root, true);
			}
		}
	}
}
