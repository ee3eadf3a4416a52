using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// The readable SFTP server component SBSFTPServer on the simple SFTP server, with the glue it stands on.
	// No licence key is set: the component starts and serves the SSH transport, while SFTP clients and
	// the SFTP subsystem stop at the licence check; the owner-event paths are driven through a probe.
	public class ComponentSftpServerTests
	{
		// The component with its library server and event paths visible.
		private sealed class Probe : SBSFTPServer
		{
			public Probe(object owner) : base(owner, null) { }
			public SBSimpleSFTPServer.TElSimpleSFTPServer Server { get { return FSFTPServer; } }
			public string Config(string text) { return ce(text); }

			public int FindFirst(SBSftpCommon.TElSftpFileInfo info, ref string message, ref string handle)
			{
				int code = 0;
				object context = null;
				FireOnSFTPFindFirst(null, "/dir", ref context, info, ref code, ref message, ref handle);
				return code;
			}

			public int Read(byte[] buffer, ref int read, long offset = 0)
			{
				int code = 0;
				string message = "";
				FireOnSFTPReadFile(null, "h", null, offset, ref buffer, 2, 16, ref read, ref code, ref message);
				return code;
			}

			public int Write(byte[] data, long offset = 0)
			{
				int code = 0;
				string message = "";
				FireOnSFTPWriteFile(null, "h", null, offset, data, 1, 3, ref code, ref message);
				return code;
			}

			public int SetAttributes(SBSftpCommon.TElSftpFileAttributes attributes)
			{
				int code = 0;
				string message = "";
				FireOnSFTPSetAttributes(null, "/a.txt", attributes, ref code, ref message);
				return code;
			}
		}

		// An owner taking the component's events by name (the SFTP server events interface).
		public class Owner : DispatchProxy
		{
			public Dictionary<string, Action<object[]>> On = new Dictionary<string, Action<object[]>>();

			protected override object Invoke(MethodInfo method, object[] args)
			{
				Action<object[]> handler;
				if (On.TryGetValue(method.Name, out handler))
					handler(args);
				return null;
			}
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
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

		static SBSSHTypes.SSHKey HostKey()
		{
			string pem = RSA.Create(2048).ExportRSAPrivateKeyPem();
			var native = new SBSSHKeyStorage.TElSSHKey();
			Assert.Equal(0, native.LoadPrivateKey(Encoding.ASCII.GetBytes(pem), pem.Length, ""));
			var key = new SBSSHTypes.SSHKey();
			key.SetKey(native);
			return key;
		}

		[Fact]
		public void StartedServerOffersItsHostKeyAndKexChoiceWhileSftpClientsStopAtTheLicence()
		{
			var component = new Probe(null);
			try
			{
				var keys = new SBSFTPKeys();
				keys.Add(HostKey());
				component.ServerKeys = keys;
				component.SSHSettings.KexAlgorithms = "-all;curve25519-sha256,+diffie-hellman-group14-sha256";
				component.Host = "127.0.0.1";
				component.Port = FreePort();
				component.MinSFTPVersion = 3;
				component.MaxSFTPVersion = 5;
				component.Start();
				Assert.True(component.Active);
				Assert.Equal((short)(8 | 16 | 32), component.Server.Versions);
				Assert.Equal(1, component.Server.KeyStorage.Count);

				using (TcpClient c = new TcpClient())
				{
					c.Connect(IPAddress.Loopback, component.Port);
					c.ReceiveTimeout = 10000;
					NetworkStream ns = c.GetStream();
					Assert.StartsWith("SSH-2.0-", ReadLine(ns));
					byte[] hello = Encoding.ASCII.GetBytes("SSH-2.0-LoopbackProbe_1.0\r\n");
					ns.Write(hello, 0, hello.Length);
					byte[] head = ReadExactly(ns, 4);
					byte[] packet = ReadExactly(ns, head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]);
					Assert.Equal(20, packet[1]);
					int o = 2 + 16;
					string[] lists = new string[2];
					for (int i = 0; i < 2; i++)
					{
						int n = packet[o] << 24 | packet[o + 1] << 16 | packet[o + 2] << 8 | packet[o + 3];
						lists[i] = Encoding.ASCII.GetString(packet, o + 4, n);
						o += 4 + n;
					}
					// the settings' key exchange list reached the session, the host key from ServerKeys the server
					Assert.Equal("curve25519-sha256,diffie-hellman-group14-sha256", lists[0]);
					Assert.Contains("rsa-sha2-256", lists[1].Split(','));
				}

				var client = new SBSimpleSftp.TElSimpleSFTPClient();
				client.Address = "127.0.0.1";
				client.Port = component.Port;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.Open());
				Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => component.Start());
			}
			finally
			{
				component.Stop();
			}
			Assert.False(component.Active);
			component.Dispose();
		}

		[Fact]
		public void UsersReachTheRunningServerWhichChecksTheirPasswords()
		{
			var component = new Probe(null);
			try
			{
				var users = new TElSFTPUsers();
				users.Add(new SBUserStorage.sbx200hx("alice", "pw-a", 0, 0, "", null));
				component.Users = users;
				users.Add(new SBUserStorage.sbx200hx("carol", "pw-c", 0, 0, "", null));   // a copy was taken
				component.Host = "127.0.0.1";
				component.Port = FreePort();
				component.Start();
				SBSSHCommon.TElSSHUsers native = component.Server.Users;
				Assert.Equal(1, native.Count);
				Assert.True(native.FindSSHUser("alice").IsValidPassword("pw-a"));
				Assert.False(native.FindSSHUser("alice").IsValidPassword("pw-b"));

				// with RefreshUsers the component's list changes reach the running server: add, remove, a changed password
				component.Config("RefreshUsers=true");
				component.Users.Add(new SBUserStorage.sbx200hx("bob", "pw-b", 0, 0, "", null));
				Assert.True(native.FindSSHUser("bob").IsValidPassword("pw-b"));
				Assert.ThrowsAny<Exception>(() => component.Users.Add(new SBUserStorage.sbx200hx("BOB", "x", 0, 0, "", null)));
				component.Users.Remove(component.Users.GetUser(component.Users.IndexOfUser("alice")));
				Assert.Null(native.FindSSHUser("alice"));
				Assert.Equal(1, native.Count);
				component.Users.GetUser(component.Users.IndexOfUser("Bob")).Password = "pw-new";
				Assert.True(native.FindSSHUser("bob").IsValidPassword("pw-new"));
			}
			finally
			{
				component.Stop();
				component.Dispose();
			}
		}

		[Fact]
		public void ConfigValuesByNameReachTheComponentAndTheLibrary()
		{
			var component = new Probe(null);
			int minDH = SBSSHServer.__Global.G_MinDHGroupSize;
			try
			{
				Assert.Equal("False", component.Config("DualStack"));
				Assert.Equal("", component.Config("dualstack=yes"));
				Assert.Equal("True", component.Config("DualStack"));
				Assert.True(component.GetDualStack());
				component.Config("DualStack=maybe");            // unreadable text keeps the value
				Assert.True(component.GetDualStack());
				component.Config("AuthMode=1");
				Assert.Equal(1, component.GetAuthMode());
				component.Config("AuthMode=7");
				Assert.Equal("0", component.Config("AuthMode"));
				component.Config("SFTPModeEnabled=0");
				Assert.False(component.Server.AllowSftp);
				component.Config("MinDHGroupSize=3072");
				Assert.Equal(3072, SBSSHServer.__Global.G_MinDHGroupSize);
				component.Config("CodePage=65001");             // the base's own setting
				Assert.Equal("65001", component.Config("CodePage"));
				Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => component.Config("NoSuchSetting"));
			}
			finally
			{
				SBSSHServer.__Global.G_MinDHGroupSize = minDH;
				component.Dispose();
			}
		}

		[Fact]
		public void OwnerHandlersServeListingsReadsWritesAndAttributesThroughTheKeptEntriesAndBuffers()
		{
			Owner owner = (Owner)(object)DispatchProxy.Create<ISFTPServerEvents, Owner>();
			var component = new Probe(owner);
			try
			{
				// FindFirst: the handler names a handle and keeps an entry under it
				owner.On["FireFindFirst"] = a =>
				{
					var entry = new SBSSHTypes.SFTPListEntry();
					entry.Name = "a.txt";
					entry.Size = 12;
					entry.FileType = 0;
					entry.MTime = "2024-05-01T10:20:30Z";
					entry.UserRead = true;
					component.ClientFileEntry = entry;
					component.SetClientFileEntry((long)a[0], "h1");
					((string[])a[3])[0] = "h1";
					((int[])a[2])[0] = 1;
				};
				var info = new SBSftpCommon.TElSftpFileInfo();
				string message = null, handle = "";
				Assert.Equal(0, component.FindFirst(info, ref message, ref handle));
				Assert.Equal("h1", handle);
				Assert.Equal("a.txt", info.Name);
				Assert.Equal(12, info.Attributes.Size);
				Assert.Equal(SBSftpCommon.TSBSftpFileType.ftFile, info.Attributes.FileType);
				Assert.Equal(new DateTime(2024, 5, 1, 10, 20, 30), info.Attributes.MTime);
				Assert.True(info.Attributes.UserRead);

				// a status other than ostOk goes back as its SFTP status and text; success without an entry fails
				owner.On["FireFindFirst"] = a => { ((int[])a[2])[0] = 2; };
				Assert.Equal(SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE, component.FindFirst(info, ref message, ref handle));
				Assert.Equal("File not found", message);
				owner.On["FireFindFirst"] = a => { ((string[])a[3])[0] = "h2"; };
				Assert.Equal(SBSftpCommon.__Global.SSH_FX_FAILURE, component.FindFirst(info, ref message, ref handle));

				// reads take the buffer the handler sets; writes hand the handler the written slice
				owner.On["FireReadFile"] = a => component.SetConnBuffer((long)a[0], (string)a[1], new byte[] { 7, 8, 9 });
				byte[] buffer = new byte[8];
				int read = 0;
				Assert.Equal(0, component.Read(buffer, ref read));
				Assert.Equal(3, read);
				Assert.Equal(new byte[] { 0, 0, 7, 8, 9, 0, 0, 0 }, buffer);
				owner.On.Remove("FireReadFile");
				Assert.Equal(0, component.Read(buffer, ref read));   // nothing kept from the last read
				Assert.Equal(0, read);
				byte[] written = null;
				owner.On["FireWriteFile"] = a => { written = component.GetConnBuffer((long)a[0], (string)a[1]); ((int[])a[3])[0] = 4; };
				Assert.Equal(SBSftpCommon.__Global.SSH_FX_WRITE_PROTECT, component.Write(new byte[] { 1, 2, 3, 4, 5 }));
				Assert.Equal(new byte[] { 2, 3, 4 }, written);
				Assert.Null(component.GetConnBuffer(-1, "h"));

				// offsets past 4 GiB reach the handler whole
				long offset = 0;
				owner.On["FireReadFile"] = a => offset = (long)a[2];
				component.Read(buffer, ref read, 0x100000005L);
				Assert.Equal(0x100000005L, offset);
				owner.On["FireWriteFile"] = a => offset = (long)a[2];
				component.Write(new byte[] { 1, 2, 3, 4, 5 }, 0x200000007L);
				Assert.Equal(0x200000007L, offset);

				// set-attributes: the handler reads the requested attributes under the handle it is given
				SBSSHTypes.SFTPListEntry seen = null;
				owner.On["FireSetAttributes"] = a =>
				{
					component.GetClientFileEntry((long)a[0], (string)a[2]);
					seen = new SBSSHTypes.SFTPListEntry();
					seen.Assign(component.ClientFileEntry);
				};
				var attributes = new SBSftpCommon.TElSftpFileAttributes();
				attributes.Size = 99;
				attributes.MTime = new DateTime(2023, 1, 2, 3, 4, 5);
				attributes.Directory = true;
				Assert.Equal(0, component.SetAttributes(attributes));
				Assert.Equal(99, seen.Size);
				Assert.True(seen.Directory);
				Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5), SBComponentUtils.DateTimeToDotNetTime(seen.MTime));
			}
			finally
			{
				component.Dispose();
			}
		}
	}
}
