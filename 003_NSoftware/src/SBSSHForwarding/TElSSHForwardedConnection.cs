using System;
using System.Net;
using System.Text;
using SBSocket;
using SBSSHCommon;
using SBThreading;

namespace SBSSHForwarding
{
	/// <summary>
	/// One forwarded TCP connection of a forwarding session, run on its own thread: it joins a
	/// socket (accepted by a local listener, or connected to Host:Port for remote forwarding) to an
	/// SSH channel (Connection). Channel data arrives on the session thread and is cached for the
	/// socket; socket data is read here and sent on the channel under the session lock (FCS), which
	/// serialises access to the SSH client. With dynamic forwarding the accepted socket first speaks
	/// SOCKS 4/4a/5 (RFC 1928, 1929) and the channel is opened to the destination it asks for. The
	/// thread ends when either side closes or StartTermination is called, and then takes itself off
	/// the session's list.
	/// </summary>
	public class TElSSHForwardedConnection : TElThread
	{
		protected internal TElSSHForwardingSession FSession;
		protected internal TElSSHForwardingTunnel FTunnel;
		protected internal string FForwardedHost = "";
		protected internal int FForwardedPort;
		protected internal string FDestHost = "";
		protected internal int FDestPort;
		protected internal int FBoundPort;
		protected internal bool FForwardedUsingIPv6;
		protected internal bool FUseDynamicForwarding;
		protected internal bool FResolveDynamicForwardingAddresses;
		protected internal TElLocalPortForwardSSHTunnel FDynForwardingTunnel;

		private TElSocket FSocket;
		private TElSSHTunnelConnection FConnection;
		private readonly object FLock = new object();
		private byte[] FToSocket = new byte[0];
		private int FToSocketLen;
		private byte[] FToChannel = new byte[0];
		private int FToChannelLen;
		private volatile bool FChannelClosed;
		private volatile bool FTerminating;
		private volatile bool FFlushOnTermination = true;
		private long FSentToChannel;
		private long FSentToSocket;

		private int FKeepAlivePeriod;
		private int FMaxCacheSize = 1048576;
		private int FSocketReadBufSize = 524288;
		private int FSocketWriteBufSize = 524288;
		private bool FAutoAdjustPriority;
		private bool FEstablishSocketConnection;
		private string FHost = "";
		private int FPort;
		private bool FUseOwnerProxySettings;

		public TElSSHForwardedConnection(TElSSHForwardingSession Session) : base(true)
		{
			FSession = Session;
		}

		/// <summary>The SSH channel; set by the session when the channel opens.</summary>
		public TElSSHTunnelConnection Connection
		{
			get { return FConnection; }
			set
			{
				if (FConnection != null)
					FConnection.OnData -= HandleChannelData;
				FConnection = value;
				if (FConnection != null)
					FConnection.OnData += HandleChannelData;
			}
		}

		public TElSocket Socket
		{
			get { return FSocket; }
			set { FSocket = value; }
		}

		/// <summary>Idle time (ms) after which a keepalive@openssh.com request goes on the channel; 0 none.</summary>
		public int KeepAlivePeriod
		{
			get { return FKeepAlivePeriod; }
			set { FKeepAlivePeriod = value; }
		}

		/// <summary>Most bytes read from the socket and not yet sent on the channel; the socket is not read past it.</summary>
		public int MaxCacheSize
		{
			get { return FMaxCacheSize; }
			set { FMaxCacheSize = value; }
		}

		public int SocketReadBufSize
		{
			get { return FSocketReadBufSize; }
			set { FSocketReadBufSize = value; }
		}

		public int SocketWriteBufSize
		{
			get { return FSocketWriteBufSize; }
			set { FSocketWriteBufSize = value; }
		}

		/// <summary>Kept for the owner's setting; the connection runs on a pool task, which has no priority to adjust.</summary>
		public bool AutoAdjustPriority
		{
			get { return FAutoAdjustPriority; }
			set { FAutoAdjustPriority = value; }
		}

		/// <summary>The thread connects the socket to Host:Port itself (remote forwarding).</summary>
		public bool EstablishSocketConnection
		{
			get { return FEstablishSocketConnection; }
			set { FEstablishSocketConnection = value; }
		}

		public string Host
		{
			get { return FHost; }
			set { FHost = value; }
		}

		public int Port
		{
			get { return FPort; }
			set { FPort = value; }
		}

		/// <summary>The socket to Host:Port goes through the owner's SOCKS/HTTP proxy settings.</summary>
		public bool UseOwnerProxySettings
		{
			get { return FUseOwnerProxySettings; }
			set { FUseOwnerProxySettings = value; }
		}

		public TElSSHForwardingTunnel Tunnel { get { return FTunnel; } }
		public string ForwardedHost { get { return FForwardedHost; } }
		public int ForwardedPort { get { return FForwardedPort; } }
		public string DestHost { get { return FDestHost; } }
		public int DestPort { get { return FDestPort; } }
		public int BoundPort { get { return FBoundPort; } }
		public bool ForwardedUsingIPv6 { get { return FForwardedUsingIPv6; } }
		public long SentToChannel { get { return FSentToChannel; } }
		public long SentToSocket { get { return FSentToSocket; } }

		/// <summary>The channel has closed: what is cached for the socket is still written, then the thread ends.</summary>
		public void ConnClosed()
		{
			FChannelClosed = true;
		}

		/// <summary>Asks the thread to end; with FlushCachedData the cached data of both directions is sent first.</summary>
		public void StartTermination(bool FlushCachedData)
		{
			FFlushOnTermination = FlushCachedData;
			FTerminating = true;
		}

		/// <summary>Queues bytes for the channel (socket data, or data an intercept injects).</summary>
		protected internal void WriteToChannelBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			Append(ref FToChannel, ref FToChannelLen, Buffer, StartIndex, Size);
		}

		/// <summary>Queues bytes for the socket (channel data, or data an intercept injects).</summary>
		protected internal void WriteToSocketBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			Append(ref FToSocket, ref FToSocketLen, Buffer, StartIndex, Size);
		}

		private void Append(ref byte[] Cache, ref int Len, byte[] Buffer, int StartIndex, int Size)
		{
			if (Buffer == null || Size <= 0)
				return;
			lock (FLock)
			{
				if (Cache.Length < Len + Size)
					Array.Resize(ref Cache, Math.Max(Len + Size, Cache.Length * 2));
				System.Buffer.BlockCopy(Buffer, StartIndex, Cache, Len, Size);
				Len += Size;
			}
		}

		private byte[] Take(ref byte[] Cache, ref int Len)
		{
			lock (FLock)
			{
				if (Len == 0)
					return null;
				byte[] r = new byte[Len];
				System.Buffer.BlockCopy(Cache, 0, r, 0, Len);
				Len = 0;
				return r;
			}
		}

		private TElSSHForwardingIntercept Intercept
		{
			get { return (FSession != null && FSession.FOwner != null) ? FSession.FOwner.FIntercept : null; }
		}

		private int Timeout
		{
			get
			{
				int t = (FSession != null && FSession.FOwner != null) ? FSession.FOwner.SocketTimeout : 0;
				return t > 0 ? t : 60000;
			}
		}

		private void HandleChannelData(object Sender, byte[] Buffer)
		{
			TElSSHForwardingIntercept icp = Intercept;
			if (icp != null)
				icp.ChannelRead(this, Buffer);
			else
				WriteToSocketBuffer(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		private void Locked(Action Work)
		{
			TElCriticalSection cs = FSession != null ? FSession.FCS : null;
			if (cs != null)
				cs.Acquire();
			try
			{
				Work();
			}
			finally
			{
				if (cs != null)
					cs.Release();
			}
		}

		private bool WriteSocket(byte[] Data, int Offset, int Size)
		{
			int chunk = FSocketWriteBufSize > 0 ? FSocketWriteBufSize : Size;
			while (Size > 0)
			{
				int sent = 0;
				if (FSocket.Send(Data, Offset, Math.Min(chunk, Size), Timeout, ref sent) != 0 || sent <= 0)
					return false;
				Offset += sent;
				Size -= sent;
				FSentToSocket += sent;
			}
			return true;
		}

		private void FlushToChannel()
		{
			byte[] data = Take(ref FToChannel, ref FToChannelLen);
			if (data == null || FConnection == null)
				return;
			Locked(() => FConnection.SendData(data, 0, data.Length));
			FSentToChannel += data.Length;
		}

		private bool ConnectSocket()
		{
			FSocket = new TElSocket();
			FSocket.Address = FHost;
			FSocket.Port = FPort;
			TElSSHCustomForwarding owner = FSession != null ? FSession.FOwner : null;
			if (owner != null)
			{
				FSocket.UseIPv6 = owner.UseIPv6;
				if (FUseOwnerProxySettings)
				{
					FSocket.UseSocks = owner.UseSocks;
					FSocket.SocksAuthentication = owner.SocksAuthentication;
					FSocket.SocksPassword = owner.SocksPassword;
					FSocket.SocksUserCode = owner.SocksUserCode;
					FSocket.SocksServer = owner.SocksServer;
					FSocket.SocksPort = owner.SocksPort;
					FSocket.SocksVersion = owner.SocksVersion;
					FSocket.SocksUseIPv6 = owner.SocksUseIPv6;
					FSocket.UseWebTunneling = owner.UseWebTunneling;
					FSocket.WebTunnelAddress = owner.WebTunnelAddress;
					FSocket.WebTunnelPort = owner.WebTunnelPort;
					FSocket.WebTunnelAuthentication = owner.WebTunnelAuthentication;
					FSocket.WebTunnelUserId = owner.WebTunnelUserId;
					FSocket.WebTunnelPassword = owner.WebTunnelPassword;
					FSocket.WebTunnelRequestHeaders.Assign(owner.WebTunnelRequestHeaders);
				}
			}
			int res = FSocket.Connect(Timeout);
			if (res != 0)
			{
				if (FSession != null)
					FSession.OnConnectionError(this, res);
				return false;
			}
			return true;
		}

		private bool ReadExact(byte[] Buffer, int Size)
		{
			int got = 0;
			byte[] tmp = new byte[Size];
			while (got < Size)
			{
				if (!FSocket.CanReceive(Timeout))
					return false;
				int n = 0;
				if (FSocket.Receive(ref tmp, Size - got, Timeout, ref n) != 0 || n <= 0)
					return false;
				System.Buffer.BlockCopy(tmp, 0, Buffer, got, n);
				got += n;
			}
			return true;
		}

		private string ReadZString()
		{
			var sb = new StringBuilder();
			byte[] b = new byte[1];
			while (true)
			{
				if (!ReadExact(b, 1))
					return null;
				if (b[0] == 0)
					return sb.ToString();
				if (sb.Length > 255)
					return null;
				sb.Append((char)b[0]);
			}
		}

		/// <summary>
		/// The SOCKS exchange of dynamic forwarding: reads the request, lets the owner choose the
		/// authentication method, check the password and allow the destination, opens the channel
		/// to it and answers the client. False ends the connection.
		/// </summary>
		private bool SocksHandshake()
		{
			TElSSHLocalPortForwardingSession ls = FSession as TElSSHLocalPortForwardingSession;
			byte[] b1 = new byte[1];
			if (!ReadExact(b1, 1))
				return false;
			string host;
			int port;
			bool v5 = b1[0] == 5;
			if (b1[0] == 4)
			{
				byte[] h = new byte[7];
				if (!ReadExact(h, 7))
					return false;
				port = (h[1] << 8) | h[2];
				string user = ReadZString();
				if (user == null)
					return false;
				if (h[0] != 1)
				{
					SocksReply(false, 0x5B);
					return false;
				}
				if (h[3] == 0 && h[4] == 0 && h[5] == 0 && h[6] != 0)
				{
					host = ReadZString(); // 4a: the name follows the user id
					if (host == null)
						return false;
				}
				else
					host = h[3] + "." + h[4] + "." + h[5] + "." + h[6];
			}
			else if (v5)
			{
				if (!ReadExact(b1, 1))
					return false;
				byte[] methods = new byte[b1[0]];
				if (!ReadExact(methods, methods.Length))
					return false;
				int[] offered = new int[methods.Length];
				for (int i = 0; i < methods.Length; i++)
					offered[i] = methods[i];
				int method = Array.IndexOf(offered, 0) >= 0 ? 0 : (Array.IndexOf(offered, 2) >= 0 ? 2 : 0xFF);
				bool cancel = false;
				if (ls != null)
					ls.DoConnectionSocksAuthMethodChoose(this, offered, ref method, ref cancel);
				if (cancel || Array.IndexOf(offered, method) < 0 || (method != 0 && method != 2))
					method = 0xFF;
				if (!WriteSocket(new byte[] { 5, (byte)method }, 0, 2) || method == 0xFF)
					return false;
				if (method == 2)
				{
					byte[] ver = new byte[2];
					if (!ReadExact(ver, 2))
						return false;
					byte[] user = new byte[ver[1]];
					if (!ReadExact(user, user.Length) || !ReadExact(b1, 1))
						return false;
					byte[] pass = new byte[b1[0]];
					if (!ReadExact(pass, pass.Length))
						return false;
					bool accept = true;
					if (ls != null)
						ls.DoConnectionSocksAuthPassword(this, Encoding.UTF8.GetString(user), Encoding.UTF8.GetString(pass), ref accept);
					if (!WriteSocket(new byte[] { 1, (byte)(accept ? 0 : 1) }, 0, 2) || !accept)
						return false;
				}
				byte[] req = new byte[4];
				if (!ReadExact(req, 4))
					return false;
				byte[] addr;
				if (req[3] == 1)
					addr = new byte[4];
				else if (req[3] == 4)
					addr = new byte[16];
				else if (req[3] == 3)
				{
					if (!ReadExact(b1, 1))
						return false;
					addr = new byte[b1[0]];
				}
				else
				{
					SocksReply(true, 8); // address type not supported
					return false;
				}
				byte[] pb = new byte[2];
				if (!ReadExact(addr, addr.Length) || !ReadExact(pb, 2))
					return false;
				port = (pb[0] << 8) | pb[1];
				host = req[3] == 3 ? Encoding.ASCII.GetString(addr) : new IPAddress(addr).ToString();
				if (req[1] != 1)
				{
					SocksReply(true, 7); // command not supported
					return false;
				}
			}
			else
				return false;

			bool allow = true;
			if (ls != null)
				ls.DoConnectionSocksConnect(this, host, port, ref allow);
			if (!allow)
			{
				SocksReply(v5, v5 ? (byte)2 : (byte)0x5B);
				return false;
			}
			if (FResolveDynamicForwardingAddresses && !IPAddress.TryParse(host, out _))
			{
				try
				{
					IPAddress[] list = Dns.GetHostAddresses(host);
					if (list.Length > 0)
						host = list[0].ToString();
				}
				catch (Exception)
				{
					SocksReply(v5, v5 ? (byte)4 : (byte)0x5B); // host unreachable
					return false;
				}
			}
			FDestHost = host;
			FDestPort = port;
			if (FDynForwardingTunnel != null)
				Locked(() =>
				{
					FDynForwardingTunnel.ToHost = host;
					FDynForwardingTunnel.ToPort = port;
					FDynForwardingTunnel.Open(this);
				});
			while (FConnection == null && !FChannelClosed && !FTerminating && !Terminated)
				SBThreading.__Global.Sleep(10);
			bool opened = FConnection != null && !FChannelClosed;
			SocksReply(v5, opened ? (byte)(v5 ? 0 : 0x5A) : (byte)(v5 ? 5 : 0x5B));
			return opened;
		}

		private void SocksReply(bool V5, byte Code)
		{
			if (V5)
				WriteSocket(new byte[] { 5, Code, 0, 1, 0, 0, 0, 0, 0, 0 }, 0, 10);
			else
				WriteSocket(new byte[] { 0, Code, 0, 0, 0, 0, 0, 0 }, 0, 8);
		}

		protected override void Execute()
		{
			bool socketOpen = false;
			try
			{
				if (FEstablishSocketConnection && !ConnectSocket())
					return;
				if (FSocket == null)
					return;
				socketOpen = true;
				if (FUseDynamicForwarding && !SocksHandshake())
					return;
				TElSSHForwardingIntercept icp = Intercept;
				if (icp != null)
					icp.SocketOpen(this);
				byte[] buf = new byte[Math.Max(FSocketReadBufSize, 1024)];
				uint lastActivity = SBUtils.__Global.GetTickCount();
				while (!Terminated)
				{
					bool moved = false;
					byte[] data = Take(ref FToSocket, ref FToSocketLen);
					if (data != null)
					{
						if (!WriteSocket(data, 0, data.Length))
							break;
						moved = true;
					}
					if (FChannelClosed)
					{
						lock (FLock)
							if (FToSocketLen == 0)
								break;
						continue;
					}
					if (FTerminating && (!FFlushOnTermination || (FToSocketLen == 0 && FToChannelLen == 0)))
						break;
					if (FConnection != null && !FTerminating && FToChannelLen < FMaxCacheSize && FSocket.CanReceive(moved ? 0 : 50))
					{
						int n = 0;
						if (FSocket.Receive(ref buf, buf.Length, Timeout, ref n) != 0 || n <= 0)
						{
							FlushToChannel();
							break; // the socket's peer has gone
						}
						byte[] got = new byte[n];
						System.Buffer.BlockCopy(buf, 0, got, 0, n);
						if (icp != null)
							icp.SocketRead(this, got);
						else
							WriteToChannelBuffer(got, 0, n);
						moved = true;
					}
					else if (FConnection == null && !moved)
						SBThreading.__Global.Sleep(10);
					if (FConnection != null && FToChannelLen > 0)
					{
						FlushToChannel();
						moved = true;
					}
					uint now = SBUtils.__Global.GetTickCount();
					if (moved)
					{
						lastActivity = now;
						if (FSession != null)
							FSession.DoConnectionWork(this);
					}
					else if (FKeepAlivePeriod > 0 && FConnection != null && FSession != null && FSession.FClient != null
						&& SBUtils.__Global.TickDiff(lastActivity, now) > (uint)FKeepAlivePeriod)
					{
						Locked(() => FSession.FClient.SendKeepAlive(FConnection));
						lastActivity = now;
					}
				}
			}
			finally
			{
				TElSSHForwardingIntercept icp = Intercept;
				if (socketOpen && FSocket != null)
				{
					try
					{
						FSocket.Close(true);
					}
					catch (Exception)
					{
					}
					if (icp != null)
						icp.SocketClose(this);
				}
				if (FConnection != null)
				{
					FConnection.OnData -= HandleChannelData;
					if (!FChannelClosed)
						Locked(() => FConnection.Close(FFlushOnTermination));
					if (icp != null)
						icp.ChannelClose(this);
				}
				if (FSession != null)
					FSession.RemoveConnectionFromList(this);
			}
		}
	}
}
