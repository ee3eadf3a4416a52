using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// Sockets of the network chunk; everything binds to 127.0.0.1 only.
	public class NetSocketTests
	{
		[Fact]
		public void HostsFileListLookupReportsTheAddressesItFound()
		{
			SBStringList.TElStringList List = new SBStringList.TElStringList();
			Assert.True(SBSocket.__Global.DNSHostsFileManager().Resolve("localhost", List));
			Assert.Equal(2, List.Count);
		}

		[Fact]
		public void SocketListensAcceptsAndCarriesDataOverLoopback()
		{
			SBSocket.TElSocket listener = new SBSocket.TElSocket();
			SBSocket.TElSocket client = new SBSocket.TElSocket();
			SBSocket.TElSocket accepted = null;
			try
			{
				listener.ListenBinding.LocalIntfAddress = "127.0.0.1";
				listener.ListenBinding.Port = 0;
				Assert.Equal(0, listener.Bind());
				Assert.Equal(0, listener.Listen());
				Assert.Equal(SBSocket.TSBSocketState.ssListen, listener.State);
				Assert.True(listener.BoundPort > 0);

				client.Address = "127.0.0.1";
				client.Port = listener.BoundPort;
				Assert.Equal(0, client.Connect(5000));
				Assert.Equal(SBSocket.TSBSocketState.ssConnected, client.State);

				Assert.True(listener.CanAccept(5000));
				listener.Accept(5000, ref accepted);
				Assert.NotNull(accepted);

				byte[] data = Encoding.ASCII.GetBytes("hello over TElSocket");
				int sent = 0;
				Assert.Equal(0, client.Send(data, 0, data.Length, 5000, ref sent));
				Assert.Equal(data.Length, sent);

				byte[] buf = new byte[64];
				int got = 0, total = 0;
				while (total < data.Length && accepted.CanReceive(5000))
				{
					byte[] part = new byte[64];
					Assert.Equal(0, accepted.Receive(ref part, part.Length, 5000, ref got));
					if (got == 0)
						break;
					Array.Copy(part, 0, buf, total, got);
					total += got;
				}
				Assert.Equal("hello over TElSocket", Encoding.ASCII.GetString(buf, 0, total));
			}
			finally
			{
				if (accepted != null)
					accepted.Close(true);
				client.Close(true);
				listener.Close(true);
			}
		}

		[Fact]
		public void PortKnockTouchesTheOpeningSequenceOnly()
		{
			TcpListener open1 = new TcpListener(IPAddress.Loopback, 0);
			TcpListener open2 = new TcpListener(IPAddress.Loopback, 0);
			TcpListener close1 = new TcpListener(IPAddress.Loopback, 0);
			open1.Start(); open2.Start(); close1.Start();
			try
			{
				SBPortKnock.TElPortKnock knock = new SBPortKnock.TElPortKnock();
				knock.OpenRules = Port(open1) + ":tcp, " + Port(open2);
				knock.CloseRules = Port(close1) + ":TCP";

				knock.Knock("127.0.0.1", false);
				Assert.True(open1.Pending() || WaitPending(open1));
				Assert.True(open2.Pending() || WaitPending(open2));
				Assert.False(close1.Pending());

				knock.Knock("127.0.0.1", true);
				Assert.True(close1.Pending() || WaitPending(close1));
			}
			finally
			{
				open1.Stop(); open2.Stop(); close1.Stop();
			}
		}

		[Theory]
		[InlineData("80:sctp")]
		[InlineData("70000")]
		[InlineData("x:tcp")]
		[InlineData("1:2:tcp")]
		public void PortKnockRejectsMalformedRules(string rules)
		{
			SBPortKnock.TElPortKnock knock = new SBPortKnock.TElPortKnock();
			Assert.Throws<SBPortKnock.EElPortKnockError>(() => knock.OpenRules = rules);
		}

		// The library's only concrete TCP server is the TLS one (not built yet); this one adds no
		// sessions, so it shows the listening thread's accept loop on its own.
		private class BareTcpServer : SBTCPServer.TElTCPServer
		{
			protected override SBTCPServer.TElTCPServerClientThread CreateSessionThread()
			{
				throw new InvalidOperationException("no sessions in this test");
			}
		}

		[Fact]
		public void TcpServerListensOnLoopbackAndHandsEachConnectionToOnAccept()
		{
			BareTcpServer server = new BareTcpServer();
			server.Host = "127.0.0.1";
			server.Port = 0;
			int offered = 0;
			string peer = null;
			System.Threading.ManualResetEvent seen = new System.Threading.ManualResetEvent(false);
			server.OnAccept += delegate (object sender, SBSocket.TElSocket s, ref bool accept)
			{
				offered++;
				peer = s.RemoteIPAddress;
				accept = false; // refused: the listener closes it
				seen.Set();
			};
			server.Active = true;
			try
			{
				Assert.True(server.BoundPort > 0);
				using (TcpClient c = new TcpClient())
				{
					c.Connect(IPAddress.Loopback, server.BoundPort);
					Assert.True(seen.WaitOne(20000));
					Assert.Equal(1, offered);
					Assert.Equal("127.0.0.1", peer);
					c.ReceiveTimeout = 20000;
					Assert.Equal(0, c.GetStream().Read(new byte[1], 0, 1)); // closed by the server
				}
			}
			finally
			{
				server.Active = false;
			}
			Assert.False(server.Active);
		}

		private static int Port(TcpListener l)
		{
			return ((IPEndPoint)l.LocalEndpoint).Port;
		}

		private static bool WaitPending(TcpListener l)
		{
			for (int i = 0; i < 50 && !l.Pending(); i++)
				System.Threading.Thread.Sleep(20);
			return l.Pending();
		}
	}
}
