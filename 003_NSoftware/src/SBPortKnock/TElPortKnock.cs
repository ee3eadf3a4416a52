using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBSocket;

namespace SBPortKnock
{
	/// <summary>
	/// Port knocking: before a connection is opened (and after it is closed) the client touches a
	/// sequence of ports on the server, each with a TCP connection attempt or a UDP datagram, so
	/// that a firewall opens (closes) the service port. Rules are "port[:tcp|:udp]" entries
	/// separated by commas, semicolons or spaces (tcp when no protocol is named). Proxy settings
	/// are those of the owning client.
	/// </summary>
	public class TElPortKnock : TSBControlBase
	{
		private const int KnockTimeout = 1000;
		private List<TElPortKnockEntry> FOpenEntries = new List<TElPortKnockEntry>();
		private List<TElPortKnockEntry> FCloseEntries = new List<TElPortKnockEntry>();
		protected string FOpenRules = "";
		protected string FCloseRules = "";

		public TElPortKnock() : base()
		{
			WebTunnelRequestHeaders = new SBStringList.TElStringList();
		}

		private static List<TElPortKnockEntry> ParseRules(string Rules)
		{
			List<TElPortKnockEntry> Result = new List<TElPortKnockEntry>();
			foreach (string Item in (Rules ?? "").Split(new char[] { ',', ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] Parts = Item.Split(':');
				int Port;
				if (Parts.Length > 2 || !int.TryParse(Parts[0], out Port) || Port < 1 || Port > 65535)
					throw new EElPortKnockError(__Global.SErrorParsingKnockRules);
				TElPortKnockEntry Entry = new TElPortKnockEntry();
				Entry.Port = Port;
				Entry.Protocol = TSBSocketType.stTCP;
				if (Parts.Length == 2)
				{
					if (string.Equals(Parts[1], "udp", StringComparison.OrdinalIgnoreCase))
						Entry.Protocol = TSBSocketType.stDatagram;
					else if (!string.Equals(Parts[1], "tcp", StringComparison.OrdinalIgnoreCase))
						throw new EElPortKnockError(__Global.SErrorParsingKnockRules);
				}
				Result.Add(Entry);
			}
			return Result;
		}

		/// <summary>Knocks the opening sequence (Close false) or the closing one (Close true) at Address.</summary>
		public void Knock(string Address, bool Close)
		{
			foreach (TElPortKnockEntry Entry in Close ? FCloseEntries : FOpenEntries)
			{
				TElSocket Socket = new TElSocket();
				try
				{
					Socket.SocketType = Entry.Protocol;
					if (Entry.Protocol == TSBSocketType.stDatagram)
					{
						int Sent = 0;
						Socket.Bind(true);
						Socket.SendTo(new byte[] { 0 }, 0, 1, ref Sent, Address, (ushort)Entry.Port, KnockTimeout);
					}
					else
					{
						Socket.Address = Address;
						Socket.Port = Entry.Port;
						Socket.UseSocks = UseSocks;
						if (UseSocks)
						{
							Socket.SocksAuthentication = SocksAuthentication;
							Socket.SocksPassword = SocksPassword;
							Socket.SocksPort = SocksPort;
							Socket.SocksServer = SocksServer;
							Socket.SocksUserCode = SocksUserCode;
							Socket.SocksVersion = SocksVersion;
							Socket.SocksUseIPv6 = SocksUseIPv6;
						}
						Socket.UseWebTunneling = UseWebTunneling;
						if (UseWebTunneling)
						{
							Socket.WebTunnelAddress = WebTunnelAddress;
							Socket.WebTunnelAuthentication = WebTunnelAuthentication;
							Socket.WebTunnelPassword = WebTunnelPassword;
							Socket.WebTunnelPort = WebTunnelPort;
							Socket.WebTunnelUserId = WebTunnelUserId;
							Socket.WebTunnelRequestHeaders.Assign(WebTunnelRequestHeaders);
						}
						// A knock port is normally closed: the attempt itself is the signal, its result is not.
						Socket.Connect(KnockTimeout);
					}
				}
				finally
				{
					Socket.Close(true);
					object o_ = Socket;
					SBUtils.__Global.FreeAndNil(ref o_);
				}
			}
		}

		public string OpenRules
		{
			get { return FOpenRules; }
			set { FOpenEntries = ParseRules(value); FOpenRules = value; }
		}

		public string CloseRules
		{
			get { return FCloseRules; }
			set { FCloseEntries = ParseRules(value); FCloseRules = value; }
		}

		public bool UseSocks { get; set; }
		public int SocksAuthentication { get; set; }
		public string SocksPassword { get; set; }
		public int SocksPort { get; set; }
		public string SocksServer { get; set; }
		public string SocksUserCode { get; set; }
		public int SocksVersion { get; set; }
		public bool SocksUseIPv6 { get; set; }
		public bool UseWebTunneling { get; set; }
		public string WebTunnelAddress { get; set; }
		public int WebTunnelAuthentication { get; set; }
		public string WebTunnelPassword { get; set; }
		public int WebTunnelPort { get; set; }
		public string WebTunnelUserId { get; set; }
		public SBStringList.TElStringList WebTunnelRequestHeaders { get; set; }
	}
}
