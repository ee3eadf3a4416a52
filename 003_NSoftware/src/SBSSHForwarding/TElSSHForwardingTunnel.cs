/*
 * Holds the settings and live state of one tunnel that belongs to a TElSSHCustomForwarding owner.
 * Open and Close work only while the owner has a session and is active, and they hand the tunnel
 * to that session. DoTunnelOpened and DoTunnelClosed record the resulting state under the critical
 * section FCS. Assign copies settings from another tunnel and is refused while the owner is
 * active. Reset restores the constructor's defaults.
 */
namespace SBSSHForwarding
{
	public class TElSSHForwardingTunnel : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FForwardedHost;
		protected internal int FForwardedPort;
		protected internal string FDestHost;
		protected internal int FDestPort;
		protected internal bool FDestUseIPv6;
		protected internal bool FForwardedUseIPv6;
		protected internal bool FUsingIPv6;
		protected internal int FBoundPort;
		protected internal bool FUseProxySettingsForForwardedConnections;
		protected internal bool FActive;
		protected internal bool FAutoOpen;
		protected internal TElSSHCustomForwarding FOwner;
		protected internal bool FError;
		protected internal bool FUseDefaultBindAddress;
		protected internal bool FUseDynamicForwarding;
		protected internal bool FResolveDynamicForwardingAddresses;

		protected internal SBThreading.TElCriticalSection FCS;

		protected internal int FSocketReadBufSize;
		protected internal int FSocketWriteBufSize;
		protected internal int FMaxCacheSize;

		protected internal int FKeepAlivePeriod;

		protected internal void DoTunnelOpened(int BoundPort)
		{
			// The lock makes FActive and FBoundPort change together, so a tunnel is never marked
			// active with the port from an earlier run.
			FCS.Acquire();
			try
			{
				FActive = true;
				FBoundPort = BoundPort;
			}
			finally
			{
				FCS.Release();
			}
		}

		protected internal void DoTunnelClosed()
		{
			FCS.Acquire();
			try
			{
				FActive = false;
			}
			finally
			{
				FCS.Release();
			}
		}

		public TElSSHForwardingTunnel(TElSSHCustomForwarding Owner)
		{
			FUseProxySettingsForForwardedConnections = false;
			FCS = new SBThreading.TElCriticalSection();
			FAutoOpen = true;
			FUseDefaultBindAddress = true;
			FUseDynamicForwarding = false;
			FResolveDynamicForwardingAddresses = false;
			FOwner = Owner;

			// 524288 bytes is 512 KiB and 1048576 is 1 MiB. Reset repeats these defaults, so a
			// change here must also be made there.
			FSocketReadBufSize = 524288;
			FSocketWriteBufSize = 524288;
			FMaxCacheSize = 1048576;
			FKeepAlivePeriod = 0;
		}
		public override void Destroy()
		{
			object cs = FCS;
			// FreeAndNil takes an object by reference. The field is therefore passed through a
			// local, and the result is cast back into FCS.
			SBUtils.__Global.FreeAndNil(ref cs);
			FCS = cs as SBThreading.TElCriticalSection;
			base.Destroy();
		}

		/// <summary>
		/// Copies every field except FOwner, FError and FCS, so each tunnel keeps its own owner and
		/// its own lock. Runtime state (FActive, FBoundPort, FUsingIPv6) is copied too. The guard
		/// throws only when the owner has a session and is active. With no session, the copy goes
		/// ahead even if the owner is active.
		/// </summary>
		public void Assign(TElSSHForwardingTunnel Source)
		{
			if (FOwner.FSession != null && FOwner.Active)
			{
				throw new SBSSHForwarding.EElSSHForwardingError("Cannot assign to the tunnel that is already active");
			}

			FForwardedHost = Source.FForwardedHost;
			FForwardedPort = Source.FForwardedPort;
			FDestHost = Source.FDestHost;
			FDestPort = Source.FDestPort;
			FDestUseIPv6 = Source.FDestUseIPv6;
			FForwardedUseIPv6 = Source.FForwardedUseIPv6;
			FUsingIPv6 = Source.FUsingIPv6;
			FBoundPort = Source.FBoundPort;
			FUseProxySettingsForForwardedConnections = Source.FUseProxySettingsForForwardedConnections;
			FActive = Source.FActive;
			FAutoOpen = Source.FAutoOpen;
			FUseDefaultBindAddress = Source.FUseDefaultBindAddress;
			FUseDynamicForwarding = Source.FUseDynamicForwarding;
			FResolveDynamicForwardingAddresses = Source.FResolveDynamicForwardingAddresses;
			FSocketReadBufSize = Source.FSocketReadBufSize;
			FSocketWriteBufSize = Source.FSocketWriteBufSize;
			FMaxCacheSize = Source.FMaxCacheSize;
			FKeepAlivePeriod = Source.FKeepAlivePeriod;
		}

		/// <summary>
		/// Restores the constructor's defaults, but the host strings become empty rather than the
		/// null a new instance starts with. FOwner, FError and FCS are left unchanged, so the
		/// tunnel stays attached to its owner and keeps a usable lock.
		/// </summary>
		public void Reset()
		{
			FForwardedHost = "";
			FForwardedPort = 0;
			FDestHost = "";
			FDestPort = 0;
			FDestUseIPv6 = false;
			FForwardedUseIPv6 = false;
			FUsingIPv6 = false;
			FBoundPort = 0;
			FUseProxySettingsForForwardedConnections = false;
			FActive = false;
			FAutoOpen = true;
			FUseDefaultBindAddress = true;
			FUseDynamicForwarding = false;
			FResolveDynamicForwardingAddresses = false;
			FSocketReadBufSize = 524288;
			FSocketWriteBufSize = 524288;
			FMaxCacheSize = 1048576;
			FKeepAlivePeriod = 0;
		}

		public void Open()
		{
			// Opening requires both a session and an active owner. If either is missing, the call
			// throws instead of queuing the open.
			if (FOwner.FSession != null && FOwner.Active)
				FOwner.FSession.OpenTunnel(this);
			else
				throw new SBSSHForwarding.EElSSHForwardingError("SSH connection not found");
		}

		public void Close()
		{
			if (FOwner.FSession != null && FOwner.Active)
			{
				// Close brackets the session call with PublicMethodStart and PublicMethodEnd. The
				// finally block makes PublicMethodEnd run even when CloseTunnel throws.
				FOwner.PublicMethodStart();
				try
				{
					FOwner.FSession.CloseTunnel(this);
				}
				finally
				{
					FOwner.PublicMethodEnd();
				}
			}
			else
				throw new SBSSHForwarding.EElSSHForwardingError("SSH connection not found");
		}

		/// <summary>
		/// Read-only. It changes through DoTunnelOpened, DoTunnelClosed, Assign and Reset, not
		/// through a setter.
		/// </summary>
		public bool Active
		{
			get
			{
				return FActive;
			}
		}

		/// <summary>
		/// The port reported to DoTunnelOpened. Reset sets it to 0, and DoTunnelClosed leaves the
		/// last value in place.
		/// </summary>
		public int BoundPort
		{
			get
			{
				return FBoundPort;
			}
		}

		public bool UsingIPv6
		{
			get
			{
				return FUsingIPv6;
			}
		}

		public string ForwardedHost
		{
			get
			{
				return FForwardedHost;
			}
			set
			{
				FForwardedHost = value;
			}
		}

		public int ForwardedPort
		{
			get
			{
				return FForwardedPort;
			}
			set
			{
				FForwardedPort = value;
			}
		}

		public string DestHost
		{
			get
			{
				return FDestHost;
			}
			set
			{
				FDestHost = value;
			}
		}

		public int DestPort
		{
			get
			{
				return FDestPort;
			}
			set
			{
				FDestPort = value;
			}
		}

		public bool DestUseIPv6
		{
			get
			{
				return FDestUseIPv6;
			}
			set
			{
				FDestUseIPv6 = value;
			}
		}

		public bool ForwardedUseIPv6
		{
			get
			{
				return FForwardedUseIPv6;
			}
			set
			{
				FForwardedUseIPv6 = value;
			}
		}

		public bool UseProxySettingsForForwardedConnections
		{
			get
			{
				return FUseProxySettingsForForwardedConnections;
			}
			set
			{
				FUseProxySettingsForForwardedConnections = value;
			}
		}

		public bool AutoOpen
		{
			get
			{
				return FAutoOpen;
			}
			set
			{
				FAutoOpen = value;
			}
		}

		public bool UseDefaultBindAddress
		{
			get
			{
				return FUseDefaultBindAddress;
			}
			set
			{
				FUseDefaultBindAddress = value;
			}
		}

		public bool UseDynamicForwarding
		{
			get
			{
				return FUseDynamicForwarding;
			}
			set
			{
				FUseDynamicForwarding = value;
			}
		}

		public bool ResolveDynamicForwardingAddresses
		{
			get
			{
				return FResolveDynamicForwardingAddresses;
			}
			set
			{
				FResolveDynamicForwardingAddresses = value;
			}
		}

		public int SocketReadBufSize
		{
			get
			{
				return FSocketReadBufSize;
			}
			set
			{
				FSocketReadBufSize = value;
			}
		}

		public int SocketWriteBufSize
		{
			get
			{
				return FSocketWriteBufSize;
			}
			set
			{
				FSocketWriteBufSize = value;
			}
		}

		public int MaxCacheSize
		{
			get
			{
				return FMaxCacheSize;
			}
			set
			{
				FMaxCacheSize = value;
			}
		}

		public int KeepAlivePeriod
		{
			get
			{
				return FKeepAlivePeriod;
			}
			set
			{
				FKeepAlivePeriod = value;
			}
		}
	}
}
