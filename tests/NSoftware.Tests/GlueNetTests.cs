using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace NSoftware.Tests
{
	public class GlueNetTests
	{
		static sbx200m8 Packet(string addr, int port, byte b)
		{
			return new sbx200m8(addr, port, new byte[] { b }, 0, 1);
		}

		static List<byte> Drain(sbx200m4 q)
		{
			var seen = new List<byte>();
			for (sbx200m8 p = q.f(); p != null; p = q.f())
				seen.Add(p.Data[0]);
			return seen;
		}

		[Fact]
		public void PacketQueueKeepsOrderRequeuesAtFrontDropsAPeerAndSignals()
		{
			var q = new sbx200m4();
			Assert.False(q.e.WaitOne(0));
			q.a(Packet("10.0.0.1", 5, 1));
			Assert.True(q.e.WaitOne(0));
			q.a(Packet("10.0.0.2", 6, 2));
			q.a(Packet("10.0.0.1", 5, 3));
			// a datagram handed back goes first, as a copy: the caller frees its own
			var back = Packet("10.0.0.3", 7, 9);
			q.b(back);
			back.Dispose();
			Assert.Equal(4, q.Count);
			Assert.Equal(new List<byte> { 9, 1, 2, 3 }, Drain(q));
			Assert.False(q.e.WaitOne(0));

			// dropping one peer's datagrams (address without regard to case) keeps the others in order
			q.a(Packet("fe80::a", 5, 1));
			q.a(Packet("10.0.0.2", 6, 2));
			q.a(Packet("FE80::A", 5, 3));
			q.a(Packet("fe80::a", 6, 4));
			q.a("fe80::A", 5);
			Assert.Equal(2, q.Count);
			// taking all at once: the oldest, the others behind it through Next; the queue is left empty
			sbx200m8 chain = q.g();
			Assert.Equal(2, chain.Data[0]);
			Assert.Equal(4, chain.Next.Data[0]);
			Assert.Null(chain.Next.Next);
			Assert.Equal(0, q.Count);
			Assert.Null(q.f());
			Assert.False(q.e.WaitOne(0));
			q.Dispose();
		}

		sealed class Sink : sbx200bs
		{
			public readonly List<string> Events = new List<string>();
			public int RefusedPort;
			public readonly ManualResetEventSlim Got = new ManualResetEventSlim();
			public int Want = int.MaxValue;

			void Add(string e)
			{
				lock (Events)
				{
					Events.Add(e);
					if (Events.Count >= Want) Got.Set();
				}
			}

			public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
			{
				accept[0] = remotePort != RefusedPort;
				Add("accept " + remotePort + " " + accept[0]);
			}
			public void FireCertificateValidate(long connectionID, bool[] accept) { Add("validate"); }
			public void FireData(long connectionID, byte[] buffer) { Add("data"); }
			public void FireError(long connectionID, int errorCode, string description) { Add("error " + connectionID + " " + description); }
			public void FireNotification(string eventID, string eventParam) { Add("note " + eventID); }
			public void FireTLSEstablished(long connectionID) { Add("established"); }
			public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) { Add("psk"); }
			public void FireTLSShutdown(long connectionID) { Add("shutdown"); }
		}

		[Fact]
		public void DtlsServerCoreDispatchesDatagramsInOrderAndStops()
		{
			var sink = new Sink();
			var core = new sbx200bt(sink, null);
			core.Host = "127.0.0.1";
			core.Port = 0;
			core.ac();
			int port = core.BoundPort;
			Assert.True(port > 0);
			using (var refused = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			using (var accepted = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				sink.RefusedPort = ((IPEndPoint)refused.Client.LocalEndPoint).Port;
				int acceptedPort = ((IPEndPoint)accepted.Client.LocalEndPoint).Port;
				var server = new IPEndPoint(IPAddress.Loopback, port);
				sink.Want = 4;
				refused.Send(new byte[] { 1 }, 1, server);
				Thread.Sleep(100);
				refused.Send(new byte[] { 2 }, 1, server);
				Thread.Sleep(100);
				accepted.Send(new byte[] { 3 }, 1, server);
				Assert.True(sink.Got.Wait(10000));
				Thread.Sleep(200);
				lock (sink.Events)
				{
					// a refused peer's datagrams are dropped (asked again each time, no connection is made);
					// the accepted one gets a connection, whose DTLS engine stops at the licence check
					Assert.Equal("accept " + sink.RefusedPort + " False", sink.Events[0]);
					Assert.Equal("accept " + sink.RefusedPort + " False", sink.Events[1]);
					Assert.Equal("accept " + acceptedPort + " True", sink.Events[2]);
					Assert.StartsWith("error 0 ", sink.Events[3]);
					Assert.Contains("licen", sink.Events[3], StringComparison.OrdinalIgnoreCase);
					Assert.Equal(4, sink.Events.Count);
				}
				Assert.Equal("", core.ab());
				core.ad();
				Assert.False(core.Active);
				Assert.ThrowsAny<Exception>(() => core.BoundPort);
				int count = sink.Events.Count;
				refused.Send(new byte[] { 4 }, 1, server);
				Thread.Sleep(200);
				Assert.Equal(count, sink.Events.Count);
			}
			core.Dispose();
		}

		[Fact]
		public void DtlsserverComponentRefusesStartWithoutLicenceOverItsCore()
		{
			using (var server = new nsoftware.SecureBlackbox.Dtlsserver())
			{
				server.Host = "127.0.0.1";
				server.Port = 0;
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => server.Start());
				Assert.False(server.Active);
			}
		}

		[Fact]
		public void TlsAndDtlsClientComponentsRefuseConnectWithoutLicence()
		{
			using (var tls = new nsoftware.SecureBlackbox.Tlsclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => tls.Connect("127.0.0.1", 1));
			using (var dtls = new nsoftware.SecureBlackbox.Dtlsclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => dtls.Connect("127.0.0.1", 1));
		}

		[Fact]
		public void DtlsClientSendsPlainDataAsItIsThroughTheSendHandler()
		{
			var client = new SBDTLSClient.TElDTLSClient();
			Assert.True(client.UseDTLS);
			Assert.False(client.AllowPlainData);
			var sent = new List<byte[]>();
			client.OnSend += (sender, buffer) => sent.Add(buffer);
			client.SendPlainData(new byte[] { 9, 1, 2, 3, 9 }, 1, 3);
			Assert.Single(sent);
			Assert.Equal(new byte[] { 1, 2, 3 }, sent[0]);
			Assert.Equal(3, client.TotalBytesSent);
		}
	}
}
