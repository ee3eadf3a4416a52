using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SBLists;
using SBSimpleFTPS;
using SBTypes;
using Xunit;

namespace NSoftware.Tests
{
	/// <summary>
	/// The simple FTPS client against a small scripted FTP server on 127.0.0.1 (plain FTP and
	/// passive data connections are not licence-gated; TLS is), and its reply/listing parse rules.
	/// </summary>
	public class FtpsTests
	{
		/// <summary>A scripted FTP server: one control session, passive data connections, files in memory.</summary>
		private sealed class MiniFtpServer : IDisposable
		{
			private readonly TcpListener FListener;
			private readonly Thread FThread;
			public readonly List<string> Commands = new List<string>();
			public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
			public string Listing = "";
			public string MlsdListing = "";
			public bool OfferTls;
			public string ExtraFeatures = "";

			public MiniFtpServer(bool ManySessions = false)
			{
				this.ManySessions = ManySessions;
				FListener = new TcpListener(IPAddress.Loopback, 0);
				FListener.Start();
				FThread = new Thread(Run) { IsBackground = true };
				FThread.Start();
			}

			public int Port { get { return ((IPEndPoint)FListener.LocalEndpoint).Port; } }

			private readonly bool ManySessions;

			private void Run()
			{
				if (ManySessions)
				{
					while (true)
					{
						TcpClient C;
						try
						{
							C = FListener.AcceptTcpClient();
						}
						catch (Exception)
						{
							return;
						}
						new Thread(() => Serve(C)) { IsBackground = true }.Start();
					}
				}
				try
				{
					Serve(FListener.AcceptTcpClient());
				}
				catch (Exception)
				{
				}
			}

			private void Serve(TcpClient Accepted)
			{
				try
				{
					using (TcpClient Ctl = Accepted)
					{
						NetworkStream S = Ctl.GetStream();
						StreamReader R = new StreamReader(S, Encoding.UTF8);
						Action<string> Say = t => { byte[] B = Encoding.UTF8.GetBytes(t); S.Write(B, 0, B.Length); };
						Say("220-Mini FTP\r\n220 ready\r\n");
						TcpListener Pasv = null;
						long Rest = 0;
						string From = null;
						string Line;
						while ((Line = R.ReadLine()) != null)
						{
							lock (Commands)
								Commands.Add(Line);
							string Verb = Line.Split(' ')[0].ToUpperInvariant();
							string Arg = Line.Length > Verb.Length ? Line.Substring(Verb.Length + 1) : "";
							switch (Verb)
							{
								case "AUTH": Say(OfferTls ? "234 go ahead\r\n" : "502 no\r\n"); break;
								case "USER": Say("331 password please\r\n"); break;
								case "PASS": Say(Arg == "secret" ? "230 logged in\r\n" : "530 wrong\r\n"); break;
								case "FEAT": Say("211-Features:\r\n SIZE\r\n MLST type*;size*;modify*;\r\n UTF8\r\n REST STREAM\r\n" + ExtraFeatures + "211 End\r\n"); break;
								case "OPTS": Say("200 ok\r\n"); break;
								case "PWD": Say("257 \"/home/\"\"q\"\"\" is current\r\n"); break;
								case "CWD": Say("250 ok\r\n"); break;
								case "TYPE": Say("200 type set\r\n"); break;
								case "SIZE": Say(Files.ContainsKey(Arg) ? "213 " + Files[Arg].Length + "\r\n" : "550 no such file\r\n"); break;
								case "REST": Rest = long.Parse(Arg); Say("350 restarting\r\n"); break;
								case "DELE": Files.Remove(Arg); Say("250 deleted\r\n"); break;
								case "RNFR": From = Arg; Say("350 ready\r\n"); break;
								case "RNTO": Files[Arg] = Files[From]; Files.Remove(From); Say("250 renamed\r\n"); break;
								case "PASV":
									Pasv = new TcpListener(IPAddress.Loopback, 0);
									Pasv.Start();
									int P = ((IPEndPoint)Pasv.LocalEndpoint).Port;
									Say("227 Entering Passive Mode (127,0,0,1," + (P >> 8) + "," + (P & 255) + ").\r\n");
									break;
								case "RETR":
								case "LIST":
								case "MLSD":
									bool Broken = false;
									using (TcpClient D = Pasv.AcceptTcpClient())
									try
									{
										byte[] Data = Verb == "RETR" ? Files[Arg] : Encoding.UTF8.GetBytes(Verb == "LIST" ? Listing : MlsdListing);
										Say("150 opening data connection\r\n");
										if (Arg == "slow.bin")
										{
											// Half, a pause longer than the client's keep-alive interval, the rest.
											D.GetStream().Write(Data, 0, Data.Length / 2);
											Thread.Sleep(1300);
											D.GetStream().Write(Data, Data.Length / 2, Data.Length - Data.Length / 2);
										}
										else
											D.GetStream().Write(Data, (int)Rest, Data.Length - (int)Rest);
									}
									catch (IOException)
									{
										// The client closed the data connection early (a range or a cancel).
										Broken = true;
									}
									Pasv.Stop();
									Rest = 0;
									Say(Broken ? "426 transfer aborted\r\n" : "226 transfer complete\r\n");
									break;
								case "STOR":
									using (TcpClient D = Pasv.AcceptTcpClient())
									{
										Say("150 ok to send\r\n");
										MemoryStream M = new MemoryStream();
										D.GetStream().CopyTo(M);
										Files[Arg] = M.ToArray();
									}
									Pasv.Stop();
									Say("226 stored\r\n");
									break;
								case "ABOR": Say("225 abort ok\r\n"); break;
								case "NOOP": Say("200 noop ok\r\n"); break;
								case "MDTM": Say("213 20200102030405\r\n"); break;
								case "MFMT": Say("213 Modify=" + Arg.Split(' ')[0] + "; " + Arg.Substring(15) + "\r\n"); break;
								case "QUIT": Say("221 bye\r\n"); return;
								default: Say("502 not implemented\r\n"); break;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}

			public void Dispose()
			{
				FListener.Stop();
			}
		}

		/// <summary>The client's protected parse rules, reached through a subclass.</summary>
		private sealed class ProbeClient : TElSimpleFTPSClient
		{
			public void SetLastReply(string S) { FLastGotString = S; }
			public void Pasv(ref string Host, ref int Port) { ParsePasvReply(ref Host, ref Port); }
			public void EPasv(ref string Host, ref int Port) { ParseEPasvReply(ref Host, ref Port); }
			public static string Pwd(string Reply) { return ParsePwdReply(Reply); }
			public static bool Mlsx(string Entry, TElFTPFileInfo Info) { return ParseMLSxEntry(Entry, Info); }
			public bool Reply(byte[] Input, out string S)
			{
				FInBuffer = Input;
				S = null;
				return ReadReply(ref S);
			}
			public byte[] Pending { get { return FInBuffer; } }
			public static byte[] NetText(string S)
			{
				bool LastCR = false;
				byte[] B = Encoding.ASCII.GetBytes(S);
				return ToNetworkText(B, B.Length, ref LastCR);
			}
		}

		private static TElSimpleFTPSClient Connect(MiniFtpServer Server)
		{
			TElSimpleFTPSClient Client = new TElSimpleFTPSClient();
			Client.Address = "127.0.0.1";
			Client.Port = Server.Port;
			Client.Username = "u";
			Client.Password = "secret";
			Client.PassiveMode = true;
			Client.TransferTimeout = 10000;
			Client.SocketTimeout = 10000;
			Client.Open();
			Client.Login();
			return Client;
		}

		[Fact]
		public void Session_LoginFeaturesDownloadResumeUploadRenameAndQuit()
		{
			using (MiniFtpServer Server = new MiniFtpServer())
			{
				byte[] Content = new byte[200000];
				new Random(7).NextBytes(Content);
				Server.Files["f.bin"] = Content;
				TElSimpleFTPSClient Client = Connect(Server);
				List<string> Replies = new List<string>();
				Client.OnControlReceiveAsString += (s, t) => Replies.Add(t);

				Assert.True(Client.ExtSIZESupported && Client.ExtMLSTSupported && Client.ExtRESTSupported && Client.ExtOPTSUTF8Supported);
				Assert.False(Client.ExtMDTMSupported);
				Assert.Equal("/home/\"q\"", Client.GetCurrentDir());
				Assert.Equal(200000L, Client.GetFileSize("f.bin"));
				Assert.Equal(-1L, Client.GetFileSize("none"));

				MemoryStream Got = new MemoryStream();
				Client.DownloadStream("f.bin", Got, TSBFileTransferMode.ftmOverwrite, -1);
				Assert.Equal(Content, Got.ToArray());

				// Resume: the stream holds the first 1000 bytes, REST asks for the rest.
				MemoryStream Part = new MemoryStream();
				Part.Write(Content, 0, 1000);
				Client.DownloadStream("f.bin", Part, TSBFileTransferMode.ftmResume, -1);
				Assert.Equal(Content, Part.ToArray());

				// A cancelled download is aborted; the transfer's 226 and the ABOR reply are both read,
				// so the next command gets its own reply.
				SBTypes.TSBProgressEvent Stop = (object Sender, long Total, long Current, ref bool Cancel) => Cancel = Current > 0;
				Client.OnProgress += Stop;
				Client.DownloadStream("f.bin", new MemoryStream(), TSBFileTransferMode.ftmOverwrite, -1);
				Client.OnProgress -= Stop;
				Assert.Equal("/home/\"q\"", Client.GetCurrentDir());

				byte[] Up = Encoding.ASCII.GetBytes("uploaded data");
				Client.UploadStream(new MemoryStream(Up), "up.txt", TSBFileTransferMode.ftmOverwrite, -1);
				Client.Rename("up.txt", "moved.txt");
				Client.Close(false);

				Assert.Equal(Up, Server.Files["moved.txt"]);
				Assert.False(Server.Files.ContainsKey("up.txt"));
				string[] Expected = { "USER u", "PASS secret", "FEAT", "OPTS UTF8 ON", "PWD", "SIZE f.bin", "SIZE none",
					"TYPE I", "PASV", "RETR f.bin", "TYPE I", "PASV", "REST 1000", "RETR f.bin",
					"TYPE I", "PASV", "RETR f.bin", "ABOR", "PWD", "TYPE I", "PASV", "STOR up.txt", "RNFR up.txt", "RNTO moved.txt", "QUIT" };
				lock (Server.Commands)
					Assert.Equal(Expected, Server.Commands.ToArray());
				Assert.Equal("221 bye\r\n", Replies[Replies.Count - 1]);
			}
		}

		[Fact]
		public void KeepAlive_NoopDuringSlowTransferIsAnsweredInStep()
		{
			using (MiniFtpServer Server = new MiniFtpServer())
			{
				byte[] Content = Encoding.ASCII.GetBytes("0123456789abcdef");
				Server.Files["slow.bin"] = Content;
				TElSimpleFTPSClient Client = Connect(Server);
				Client.TransferKeepAliveInterval = 1;
				MemoryStream Got = new MemoryStream();
				Client.DownloadStream("slow.bin", Got, TSBFileTransferMode.ftmOverwrite, -1);
				Assert.Equal(Content, Got.ToArray());
				// The NOOP's 200 came after the transfer's 226; PWD still gets its own 257.
				Assert.Equal("/home/\"q\"", Client.GetCurrentDir());
				Client.Close(false);
				lock (Server.Commands)
					Assert.Equal(new[] { "RETR slow.bin", "NOOP", "PWD", "QUIT" }, Server.Commands.GetRange(Server.Commands.Count - 4, 4).ToArray());
			}
		}

		[Fact]
		public void FileTimes_PreservedBothWaysThroughMdtmAndMfmt()
		{
			string Dir = Path.Combine(Path.GetTempPath(), "ftps-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
			try
			{
				using (MiniFtpServer Server = new MiniFtpServer())
				{
					Server.ExtraFeatures = " MDTM\r\n MFMT\r\n";
					Server.Files["r.bin"] = new byte[] { 1, 2, 3 };
					TElSimpleFTPSClient Client = Connect(Server);
					Client.PreserveExistingFileTimes = true;
					string Local = Path.Combine(Dir, "r.bin");
					Client.DownloadFile("r.bin", Local, TSBFileTransferMode.ftmOverwrite, -1);
					Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Local));
					Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Local));

					string Up = Path.Combine(Dir, "u.bin");
					File.WriteAllBytes(Up, new byte[] { 9 });
					File.SetLastWriteTimeUtc(Up, new DateTime(2019, 5, 6, 7, 8, 9, DateTimeKind.Utc));
					Client.UploadFile(Up, "u.bin", TSBFileTransferMode.ftmOverwrite, -1);
					Client.Close(false);
					Assert.Equal(new byte[] { 9 }, Server.Files["u.bin"]);
					lock (Server.Commands)
					{
						Assert.Contains("MDTM r.bin", Server.Commands);
						Assert.Contains("MFMT 20190506070809 u.bin", Server.Commands);
					}
				}
			}
			finally
			{
				Directory.Delete(Dir, true);
			}
		}

		[Fact]
		public void ConcurrentDownload_RangesOverInnerClientsJoinIntoTheStream()
		{
			using (MiniFtpServer Server = new MiniFtpServer(true))
			{
				byte[] Content = new byte[3000000];
				new Random(11).NextBytes(Content);
				Server.Files["big.bin"] = Content;
				TElSimpleFTPSClient Client = Connect(Server);
				Client.ConcurrentConnections = 3;
				Client.MinSizeForConcurrentDownload = 1000;
				int Inner = 0;
				Client.OnInnerClientLoggedIn += (s, c) => Interlocked.Increment(ref Inner);
				MemoryStream Got = new MemoryStream();
				Client.DownloadStream("big.bin", Got, TSBFileTransferMode.ftmOverwrite, -1);
				Assert.Equal(Content.Length, (int)Got.Length);
				Assert.True(Content.AsSpan().SequenceEqual(Got.ToArray()));
				Assert.Equal(2, Inner);
				Assert.Equal("/home/\"q\"", Client.GetCurrentDir());
				Client.Close(false);
				lock (Server.Commands)
				{
					Assert.Contains("REST 1000000", Server.Commands);
					Assert.Contains("REST 2000000", Server.Commands);
				}
			}
		}

		[Fact]
		public void Listings_UnixListParsedAndMlsdFilteredByMaskAndKind()
		{
			using (MiniFtpServer Server = new MiniFtpServer())
			{
				Server.Listing = "total 2\r\n" +
					"drwxr-xr-x  2 user group     4096 Jan  5  2021 sub dir\r\n" +
					"-rw-r--r--  1 user group    12345 Mar 14  2022 notes.txt\r\n";
				Server.MlsdListing = "type=cdir;modify=20230101000000; .\r\n" +
					"type=file;size=10;modify=20230102030405; a.log\r\n" +
					"type=file;size=20;modify=20230102030405.123; b.txt\r\n" +
					"type=dir;modify=20230102030405; logs\r\n";
				TElSimpleFTPSClient Client = Connect(Server);

				ArrayList Entries = new ArrayList();
				Client.GetFileList("", Entries);
				Assert.Equal(2, Entries.Count);
				TElFTPFileInfo Dir = (TElFTPFileInfo)Entries[0];
				TElFTPFileInfo File = (TElFTPFileInfo)Entries[1];
				Assert.Equal("sub dir", Dir.Name);
				Assert.Equal(TElFTPFileType.ftDirectory, Dir.FileType);
				Assert.Equal("notes.txt", File.Name);
				Assert.Equal(12345L, File.Size);
				Assert.Equal(new DateTime(2022, 3, 14), File.FileDate);

				ArrayList Logs = new ArrayList();
				Client.ListDirectory("", Logs, "*.log", false, true, false);
				Assert.Single(Logs);
				TElFTPFileInfo A = (TElFTPFileInfo)Logs[0];
				Assert.Equal("a.log", A.Name);
				Assert.Equal(10L, A.Size);
				Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5), A.FileDate);
				Assert.Equal((short)TSBFTPFileEntryFormat.fefMLSD, A.EntryFormat);

				ArrayList Dirs = new ArrayList();
				Client.ListDirectory("", Dirs, "*", false, false, true);
				Assert.Single(Dirs);
				Assert.Equal("logs", ((TElFTPFileInfo)Dirs[0]).Name);
				Client.Close(false);
				lock (Server.Commands)
					Assert.Contains("TYPE A", Server.Commands);
			}
		}

		[Fact]
		public void Listings_WindowsLineWithAFourDigitYearKeepsTheYear()
		{
			using (MiniFtpServer Server = new MiniFtpServer())
			{
				Server.Listing = "03-14-2022  10:37AM                12345 notes.txt\r\n";
				TElSimpleFTPSClient Client = Connect(Server);
				ArrayList Entries = new ArrayList();
				Client.GetFileList("", Entries);
				Assert.Single(Entries);
				Assert.Equal(new DateTime(2022, 3, 14, 10, 37, 0), ((TElFTPFileInfo)Entries[0]).FileDate);
				Client.Close(false);
			}
		}

		[Fact]
		public void Errors_UnacceptedReplyCarriesItsCode_ExplicitTlsStopsAtTheLicence()
		{
			using (MiniFtpServer Server = new MiniFtpServer())
			{
				TElSimpleFTPSClient Client = new TElSimpleFTPSClient();
				Client.Address = "127.0.0.1";
				Client.Port = Server.Port;
				Client.Username = "u";
				Client.Password = "wrong";
				Client.SocketTimeout = 10000;
				Client.TransferTimeout = 10000;
				Client.Open();
				EElFTPSUnacceptedReplyError E = Assert.Throws<EElFTPSUnacceptedReplyError>(() => Client.Login());
				Assert.Equal(530, E.ErrorCode);
				Assert.Contains("PASS", E.Message);
				Client.Close(true);
			}
			using (MiniFtpServer Server = new MiniFtpServer())
			{
				Server.OfferTls = true;
				TElSimpleFTPSClient Client = new TElSimpleFTPSClient();
				Client.Address = "127.0.0.1";
				Client.Port = Server.Port;
				Client.UseSSL = true;
				Client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
				Client.SocketTimeout = 10000;
				Client.Open();
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => Client.Login());
				Client.Close(true);
				lock (Server.Commands)
					Assert.Equal("AUTH TLS", Server.Commands[0]);
			}
		}

		[Fact]
		public void ParseRules_RepliesAddressesPathsFactsAndText()
		{
			ProbeClient P = new ProbeClient();
			string Host = null;
			int Port = 0;
			P.SetLastReply("227 Entering Passive Mode (192,168,1,20,19,137).\r\n");
			P.Pasv(ref Host, ref Port);
			Assert.Equal("192.168.1.20", Host);
			Assert.Equal(5001, Port);
			P.SetLastReply("227 =10,0,0,1,4,1\r\n");
			P.Pasv(ref Host, ref Port);
			Assert.Equal("10.0.0.1", Host);
			Assert.Equal(1025, Port);
			P.SetLastReply("227 Entering Passive Mode (300,1,1,1,1,1)\r\n");
			Assert.Throws<EElFTPSUnacceptedReplyError>(() => P.Pasv(ref Host, ref Port));
			P.SetLastReply("229 Entering Extended Passive Mode (!!10.0.0.5!6446!)\r\n");
			P.EPasv(ref Host, ref Port);
			Assert.Equal("10.0.0.5", Host);
			Assert.Equal(6446, Port);

			Assert.Equal("/a \"b\"", ProbeClient.Pwd("257 \"/a \"\"b\"\"\" created\r\n"));
			Assert.Equal("/x", ProbeClient.Pwd("257 /x is current\r\n"));

			TElFTPFileInfo Fi = new TElFTPFileInfo();
			Assert.True(ProbeClient.Mlsx("Type=pdir;Modify=19991231235959; ..", Fi));
			Assert.Equal(TElFTPFileType.ftParentDirectory, Fi.FileType);
			Assert.True(ProbeClient.Mlsx("type=file;size=7; name with; semicolon", Fi));
			Assert.Equal("name with; semicolon", Fi.Name);
			Assert.Equal(7L, Fi.Size);
			Assert.False(ProbeClient.Mlsx("no facts here", Fi));

			// Multi-line replies end at "code<space>"; a line with the code and '-' inside does not end it.
			string S;
			Assert.False(P.Reply(Encoding.ASCII.GetBytes("211-a\r\n211-b\r\n"), out S));
			Assert.True(P.Reply(Encoding.ASCII.GetBytes("211-a\r\n 211 x\r\n211 end\r\n226 next"), out S));
			Assert.Equal("211-a\r\n 211 x\r\n211 end\r\n", S);
			Assert.Equal("226 next", Encoding.ASCII.GetString(P.Pending));

			Assert.Equal("a\r\nb\r\nc\r\n", Encoding.ASCII.GetString(ProbeClient.NetText("a\nb\r\nc\n")));
		}

		/// <summary>The server's PORT rule and data routing, reached through a subclass (no session is opened).</summary>
		private sealed class ProbeServer : SBFTPSServer.TElFTPSServer
		{
			public string Port(string Param)
			{
				FAuthenticated = true;
				FReplySent = false;
				FReplySpool = null;
				ProcessCommandPort(Param);
				return Encoding.ASCII.GetString(FReplySpool ?? new byte[0]);
			}
			public int[] Receive(bool Encrypted, byte[] Incoming)
			{
				FDataChannelEncrypted = Encrypted;
				FDataInSpoolLen = 0;
				FDataInSSLSpoolLen = 0;
				OnDataReceive += (object Sender, ref byte[] Buffer, int MaxSize, out int Written) =>
				{
					Array.Copy(Incoming, Buffer, Incoming.Length);
					Written = Incoming.Length;
				};
				ReceiveData();
				return new[] { FDataInSpoolLen, FDataInSSLSpoolLen };
			}
			public string ListLine(SBFTPSServer.TElFTPSServerFileInfo Info) => ListLineForFile(Info);
			public string Command(string Verb, string Param)
			{
				FReplySent = false;
				FReplySpool = null;
				if (Verb == "USER") ProcessCommandUser(Param); else if (Verb == "PASS") ProcessCommandPass(Param); else ProcessCommandSyst(Param);
				return Encoding.ASCII.GetString(FReplySpool ?? new byte[0]);
			}
		}

		[Fact]
		public void Server_AnotherUserCommandEndsTheSignedInSession()
		{
			ProbeServer S = new ProbeServer();
			SBFTPSServer.TElFTPSServerMessageTable Table = new SBFTPSServer.TElFTPSServerMessageTable();
			Table.SetDefaults();
			S.MessageTable = Table;
			S.SecurityOptions = 1; // sign-in over the plain control channel
			S.OnUsernameReceived += (object Sender, string Login, ref bool Allow, ref bool NeedsPassword) => { Allow = Login == "alice"; NeedsPassword = true; };
			S.OnPasswordAuth += (object Sender, string Login, string Password, ref bool Allow) => { Allow = Password == "secret"; };
			Assert.StartsWith("331 ", S.Command("USER", "alice"));
			Assert.StartsWith("230 ", S.Command("PASS", "secret"));
			Assert.StartsWith("215 ", S.Command("SYST", ""));
			// A new USER starts a new sign-in: until its PASS succeeds the session is not signed in.
			Assert.StartsWith("331 ", S.Command("USER", "bob"));
			Assert.StartsWith("530 ", S.Command("SYST", ""));
			Assert.StartsWith("331 ", S.Command("USER", "alice"));
			Assert.StartsWith("530 ", S.Command("PASS", "wrong"));
			Assert.StartsWith("530 ", S.Command("SYST", ""));
		}

		[Fact]
		public void Server_UnixModeFactIsWrittenInOctalDigits()
		{
			Assert.Equal("0755", SBFTPSCommon.__Global.UnixPermissionsToStringOct(0x1ED));
			Assert.Equal("1777", SBFTPSCommon.__Global.UnixPermissionsToStringOct(0x3FF));
		}

		[Fact]
		public void Server_ListLineTypeComesFromTheDirectoryModeBit()
		{
			// S_IFDIR (040000) marks a directory; the sticky bit (01000) does not.
			Assert.Equal("drwxr-xr-x", SBFTPSCommon.__Global.UnixPermissionsToStringRwx(0x41ED));
			Assert.Equal("-rwxrwxrwx", SBFTPSCommon.__Global.UnixPermissionsToStringRwx(0x3FF));
			ProbeServer S = new ProbeServer();
			var Dir = new SBFTPSServer.TElFTPSServerFileInfo { Name = "sub", FileType = SBFTPSServer.TSBFTPSServerFileType.fstDirectory };
			Assert.StartsWith("drwxrwxrwx ", S.ListLine(Dir));
			Dir.IncludeAttribute(32);
			Dir.UnixPermissions = 0x41C0;
			Assert.StartsWith("drwx------ ", S.ListLine(Dir));
			var File = new SBFTPSServer.TElFTPSServerFileInfo { Name = "a.txt" };
			Assert.StartsWith("-rwxrwxrwx ", S.ListLine(File));
			File.IncludeAttribute(32);
			File.UnixPermissions = 0x81A4 | 0x200;
			Assert.StartsWith("-rw-r--r-- ", S.ListLine(File));
		}

		[Fact]
		public void Server_PortRuleAndDataRouting_OpenAndStartStopAtTheLicence()
		{
			ProbeServer S = new ProbeServer();
			SBFTPSServer.TElFTPSServerMessageTable Table = new SBFTPSServer.TElFTPSServerMessageTable();
			Table.SetDefaults();
			S.MessageTable = Table;
			string Addr = null;
			int Port = 0;
			bool Accept = true;
			S.OnDataPortChange += (object Sender, string Address, int P, ref bool Success) => { Addr = Address; Port = P; Success = Accept; };
			Assert.StartsWith("200 ", S.Port("127,0,0,1,4,1"));
			Assert.Equal("127.0.0.1", Addr);
			Assert.Equal(1025, Port);
			Assert.StartsWith("501 ", S.Port("127,0,0,1,4"));
			Assert.StartsWith("501 ", S.Port("127,0,0,256,4,1"));
			Accept = false;
			Assert.StartsWith("425 ", S.Port("10,0,0,2,0,21"));

			Assert.Equal(new[] { 3, 0 }, new ProbeServer().Receive(false, new byte[] { 1, 2, 3 }));
			Assert.Equal(new[] { 0, 2 }, new ProbeServer().Receive(true, new byte[] { 1, 2 }));

			SBFTPSServer.TElFTPSServer Server = new SBFTPSServer.TElFTPSServer();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Server.Open());
			SBSimpleFTPSServer.TElSimpleFTPSServer Simple = new SBSimpleFTPSServer.TElSimpleFTPSServer();
			Simple.Host = "127.0.0.1";
			Simple.Port = 0;
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Simple.Start());
		}
	}
}
