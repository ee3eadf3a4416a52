using System;
using System.Text;
using SBBaseClasses;

namespace SBSSHCommon
{
	/// <summary>
	/// The unit reaches SBUtils' SetLength/ReleaseArray/ReleaseString through its uses clause and
	/// the files call them on the unit itself (__Global.ReleaseString): the unit's globals derive
	/// from SBUtils' so both spellings reach one method (files with both units in using static
	/// see no second copy).
	/// </summary>
	public partial class __Global : SBUtils.__Global
	{
	}

	/// <summary>
	/// Common base of the SSH client and server: the channel list, the lock that serialises
	/// writes to the transport, the text settings channels copy, and the channel operations each
	/// side implements for its end of the connection protocol (RFC 4254).
	/// </summary>
	public abstract partial class TElSSHClass : TSBControlBase
	{
		/// <summary>Open channels (TElSSHTunnelConnection).</summary>
		protected internal SBLists.ArrayList FChannels;

		/// <summary>Held for writing while a channel operation talks to the transport.</summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource;

		/// <summary>Whether the SSH connection is established.</summary>
		protected internal bool FActive;

		protected internal bool FUseUTF8;

		protected internal Encoding FCustomEncoding;

		/// <summary>The algorithms negotiated for each direction and the session ID.</summary>
		protected internal TSSH2Params FSSH2Params;

		protected internal TSSHKeyValidateEvent FOnKeyValidate;

		protected TElSSHClass()
		{
			FChannels = new SBLists.ArrayList();
			FSharedResource = new SBSharedResource.TElSharedResource();
			FUseUTF8 = true;
			InitTransport();
		}

		public override void Destroy()
		{
			object obj = FChannels;
			SBUtils.__Global.FreeAndNil(ref obj);
			FChannels = null;
			obj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSharedResource = null;
			base.Destroy();
		}

		/// <summary>Opens a channel for Tunnel (SSH_MSG_CHANNEL_OPEN or the matching request).</summary>
		protected internal abstract void ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data = null, TElCustomSSHTunnelParams Params = null);

		/// <summary>Withdraws a tunnel that listens on the remote side (cancel-tcpip-forward).</summary>
		protected internal abstract void CancelTunnel(TElCustomSSHTunnel Tunnel);

		protected internal abstract void CloseTunnel(TElSSHTunnelConnection Tunnel, bool FlushCachedData = false);

		protected internal abstract void SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size);

		protected internal abstract void SendTunnelSignal(uint RemoteChannel, byte[] Signal);

		protected internal abstract void SendTunnelEOF(uint RemoteChannel);

		protected internal abstract void SendTerminalResize(uint RemoteChannel, int Cols, int Rows, int Width, int Height);

		/// <summary>Lets the application accept or refuse a host or user key.</summary>
		protected internal virtual void DoKeyValidate(SBSSHKeyStorage.TElSSHKey ServerKey, ref bool Validate)
		{
			if (FOnKeyValidate != null)
				FOnKeyValidate(this, ServerKey, ref Validate);
		}

		/// <summary>Virtual: the client and server re-declare it over this one.</summary>
		public virtual event TSSHKeyValidateEvent OnKeyValidate
		{
			add { FOnKeyValidate += value; }
			remove { FOnKeyValidate -= value; }
		}

		/// <summary>Whether the connection is established.</summary>
		public bool Active
		{
			get { return FActive; }
		}

		/// <summary>Whether channel text (commands, environment) goes out as UTF-8.</summary>
		public bool UseUTF8
		{
			get { return FUseUTF8; }
			set { FUseUTF8 = value; }
		}

		/// <summary>Encoding for channel text that takes precedence over UseUTF8 when set.</summary>
		public Encoding CustomEncoding
		{
			get { return FCustomEncoding; }
			set { FCustomEncoding = value; }
		}
	}

	/// <summary>
	/// Base of the tunnel kinds (shell, command, subsystem, port forwardings, X11, agent): a
	/// tunnel describes what to open; each open channel of it is a TElSSHTunnelConnection.
	/// </summary>
	public partial class TElCustomSSHTunnel : TSBControlBase
	{
		protected internal TElSSHTunnelList FTunnelList;

		/// <summary>Open the tunnel as soon as the SSH connection is established.</summary>
		protected internal bool FAutoOpen;

		/// <summary>Connections (TElSSHTunnelConnection) open through this tunnel.</summary>
		protected internal SBLists.ArrayList FConnections;

		protected internal bool fxg;

		protected internal TTunnelEvent FOnOpen;

		protected internal TTunnelEvent FOnClose;

		protected internal TTunnelErrorEvent FOnError;

		public TElCustomSSHTunnel(Component AOwner)
		{
			FConnections = new SBLists.ArrayList();
		}

		public TElCustomSSHTunnel() : this(null)
		{
		}

		public override void Destroy()
		{
			SetTunnelList(null);
			object obj = FConnections;
			SBUtils.__Global.FreeAndNil(ref obj);
			FConnections = null;
			base.Destroy();
		}

		protected internal void SetTunnelList(TElSSHTunnelList Value)
		{
			if (FTunnelList == Value)
				return;
			if (FTunnelList != null && FTunnelList.FList != null)
				FTunnelList.Remove(this);
			FTunnelList = null;
			// Add sets FTunnelList back to the list it was added to.
			if (Value != null)
				Value.Add(this);
		}

		protected internal void AddConnection(TElSSHTunnelConnection Connection)
		{
			if (FConnections.IndexOf(Connection) < 0)
				FConnections.Add(Connection);
		}

		protected internal void RemoveConnection(TElSSHTunnelConnection Connection)
		{
			FConnections.Remove(Connection);
		}

		protected internal virtual void DoOpen(TElSSHTunnelConnection Connection)
		{
			if (FOnOpen != null)
				FOnOpen(this, Connection);
		}

		/// <summary>The connection is closed: it leaves the tunnel, then OnClose is told.</summary>
		protected internal virtual void DoClose(TElSSHTunnelConnection Connection)
		{
			RemoveConnection(Connection);
			if (FOnClose != null)
				FOnClose(this, Connection);
		}

		protected internal virtual void DoError(int Error, object Data)
		{
			if (FOnError != null)
				FOnError(this, Error, Data);
		}

		/// <summary>Asks the owner to open a channel of this tunnel; the lock is held by the caller.</summary>
		protected internal void InternalOpen(object Data, TElCustomSSHTunnelParams Params)
		{
			FTunnelList.FSSHClass.ConnectTunnel(this, Data, Params);
		}

		/// <summary>
		/// Opens a connection of this tunnel. Error 701 goes to OnError when the tunnel is in no
		/// list or the list has no SSH object, 702 when that object is not connected.
		/// </summary>
		public virtual void Open(object Data = null)
		{
			if (FTunnelList == null || FTunnelList.FSSHClass == null)
			{
				DoError(701, Data);
				return;
			}
			if (!FTunnelList.FSSHClass.FActive)
			{
				DoError(702, Data);
				return;
			}
			FTunnelList.FSSHClass.FSharedResource.WaitToWrite();
			try
			{
				InternalOpen(Data, null);
			}
			finally
			{
				FTunnelList.FSSHClass.FSharedResource.Done();
			}
		}

		public TElSSHTunnelConnection GetConnections(int Index)
		{
			if (Index < 0 || Index >= FConnections.Count)
				return null;
			return FConnections[Index] as TElSSHTunnelConnection;
		}

		[System.Runtime.CompilerServices.IndexerName("Connections")]
		public TElSSHTunnelConnection this[int Index]
		{
			get { return GetConnections(Index); }
		}

		public int ConnectionCount
		{
			get { return FConnections.Count; }
		}

		public SBLists.ArrayList ConnectionsList
		{
			get { return FConnections; }
		}

		/// <summary>The list the tunnel belongs to; setting it moves the tunnel between lists.</summary>
		public TElSSHTunnelList TunnelList
		{
			get { return FTunnelList; }
			set { SetTunnelList(value); }
		}

		public bool AutoOpen
		{
			get { return FAutoOpen; }
			set { FAutoOpen = value; }
		}

		public TTunnelEvent OnOpen
		{
			get { return FOnOpen; }
			set { FOnOpen = value; }
		}

		public TTunnelEvent OnClose
		{
			get { return FOnClose; }
			set { FOnClose = value; }
		}

		public TTunnelErrorEvent OnError
		{
			get { return FOnError; }
			set { FOnError = value; }
		}
	}

	public partial class TElSSHTunnelList
	{
		private bool fxg;
	}

	public abstract partial class TElSSHTunnelConnection
	{
		protected internal bool FCloseedByServer;
	}
}
