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

			public MiniFtpServer()
			{
				FListener = new TcpListener(IPAddress.Loopback, 0);
				FListener.Start();
				FThread = new Thread(Run) { IsBackground = true };
				FThread.Start();
			}

			public int Port { get { return ((IPEndPoint)FListener.LocalEndpoint).Port; } }

			private void Run()
			{
				try
				{
					using (TcpClient Ctl = FListener.AcceptTcpClient())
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
								case "FEAT": Say("211-Features:\r\n SIZE\r\n MLST type*;size*;modify*;\r\n UTF8\r\n REST STREAM\r\n211 End\r\n"); break;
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
									using (TcpClient D = Pasv.AcceptTcpClient())
									{
										byte[] Data = Verb == "RETR" ? Files[Arg] : Encoding.UTF8.GetBytes(Verb == "LIST" ? Listing : MlsdListing);
										Say("150 opening data connection\r\n");
										D.GetStream().Write(Data, (int)Rest, Data.Length - (int)Rest);
									}
									Pasv.Stop();
									Rest = 0;
									Say("226 transfer complete\r\n");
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

				byte[] Up = Encoding.ASCII.GetBytes("uploaded data");
				Client.UploadStream(new MemoryStream(Up), "up.txt", TSBFileTransferMode.ftmOverwrite, -1);
				Client.Rename("up.txt", "moved.txt");
				Client.Close(false);

				Assert.Equal(Up, Server.Files["moved.txt"]);
				Assert.False(Server.Files.ContainsKey("up.txt"));
				string[] Expected = { "USER u", "PASS secret", "FEAT", "OPTS UTF8 ON", "PWD", "SIZE f.bin", "SIZE none",
					"TYPE I", "PASV", "RETR f.bin", "TYPE I", "PASV", "REST 1000", "RETR f.bin",
					"TYPE I", "PASV", "STOR up.txt", "RNFR up.txt", "RNTO moved.txt", "QUIT" };
				lock (Server.Commands)
					Assert.Equal(Expected, Server.Commands.ToArray());
				Assert.Equal("221 bye\r\n", Replies[Replies.Count - 1]);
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
	}
}
