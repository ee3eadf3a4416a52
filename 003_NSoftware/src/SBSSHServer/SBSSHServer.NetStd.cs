/*
 * Server-side SSH support: a static helper class with shared constants, process-wide tuning
 * fields, a length-prefixed integer encoder and an authentication-method lookup, plus a channel
 * class that queues outgoing bytes and releases them to the parent server within the peer's
 * window. Each channel send takes the parent's shared write lock and appends to a per-channel
 * buffer. Unless key negotiation is in progress, it then pushes chunks sized by the remaining
 * window and maximum packet size through the parent's send methods, shrinking the window as it
 * goes. A disposal requested during a send is held back by a lock flag and carried out when the
 * send finishes. A small settings class, a key holder and a host/port record complete the file.
 */
using System;

namespace SBSSHServer
{
	#region Assembly SBSSHServer, Version=20.0.8260.1002

	#region __Global

	/// <summary>
	/// Holds static helpers and constants; the public constants repeat enum members so they can be
	/// named as class members, and Unit inherits all of them.
	/// </summary>
	public class __Global
	{
		public const SBSSHServer.TSSHServerState ssBefore = TSSHServerState.ssBefore;
		public const SBSSHServer.TSSHServerState ssIdentificationLineSent = TSSHServerState.ssIdentificationLineSent;
		public const SBSSHServer.TSSHServerState ssIdentificationLineReceived = TSSHServerState.ssIdentificationLineReceived;
		public const SBSSHServer.TSSHServerProtService spsNone = TSSHServerProtService.spsNone;
		public const SBSSHServer.TSSHServerProtService spsAuth = TSSHServerProtService.spsAuth;
		public const SBSSHServer.TSSHServerProtService spsConn = TSSHServerProtService.spsConn;
		public const SBSSHServer.TSSHChannelType ctShell = SBSSHServer.TSSHChannelType.ctShell;
		public const SBSSHServer.TSSHChannelType ctCommand = SBSSHServer.TSSHChannelType.ctCommand;
		public const SBSSHServer.TSSHChannelType ctSubsystem = SBSSHServer.TSSHChannelType.ctSubsystem;
		public const SBSSHServer.TSSHChannelType ctNone = SBSSHServer.TSSHChannelType.ctNone;
		public const SBSSHServer.TSBSSHBannerSendStage bssBeforeAuth = SBSSHServer.TSBSSHBannerSendStage.bssBeforeAuth;
		public const SBSSHServer.TSBSSHBannerSendStage bssAfterSuccess = SBSSHServer.TSBSSHBannerSendStage.bssAfterSuccess;

		internal const int SSH_AUTH_TYPE_NONE = 0;
		internal const string SPrematureAuthUse = @"Premature use of 'ssh-userauth'";
		internal const string SPrematureConnUse = @"Premature use of 'ssh-connection'";
		internal const int SSH_OPEN_ADMINISTRATIVELY_PROHIBITED = 1;
		/// <summary>
		/// These public static fields are shared by the whole process, so changing one affects
		/// every user of this class in that process.
		/// </summary>
		public static int G_CustomDHGroupIndex = -1;
		public static bool G_EnforceStrictServiceOrder = false;
		public static int G_MinDHGroupSize = 2048;
		public static int G_MaxDHGroupSize = 8192;
		public static bool G_SendSSHServerExtensions = true;
		internal static readonly SBConstants.TByteArrayConst
			SSH_BUFFER_SECURE_SHELL = (SBConstants.TByteArrayConst)"SSH Secure Shell",
			SSH_BUFFER_FSECURE_CLIENT = (SBConstants.TByteArrayConst)"3.2.0 F-Secure SSH Windows Client",
			SSH_BUFFER_DROPBEAR_CLIENT = (SBConstants.TByteArrayConst)"dropbear";
		internal static long G_TickCounter = 0;
		/// <summary>
		/// Values never decrease, running in steps from 1024 up to 8192.
		/// </summary>
		internal static readonly int[] SSH_MODULI_SIZES = {
			1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,
			1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,1024,
			1024,1024,1024,1024,1024,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,
			1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,1536,
			1536,1536,1536,1536,1536,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,
			2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,2048,
			2048,2048,2048,2048,2048,2048,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,
			3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,
			3072,3072,3072,3072,3072,3072,3072,3072,3072,3072,4096,4096,4096,4096,4096,4096,4096,4096,
			4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,4096,
			4096,4096,4096,4096,6144,6144,6144,6144,6144,6144,6144,6144,6144,6144,6144,6144,6144,6144,
			7680,7680,7680,7680,7680,7680,7680,7680,7680,7680,7680,7680,7680,7680,7680,8192,8192,8192,
			8192,8192,8192,8192,8192,8192,8192,8192,8192,8192,8192,8192,8192
		};
		/// <summary>
		/// Every entry is either 2 or 5.
		/// </summary>
		internal static readonly int[] SSH_GENERATORS = {
			5,2,2,5,2,5,2,2,2,2,2,2,5,2,5,2,5,2,5,2,2,2,5,2,2,2,2,2,5,5,5,5,2,5,2,5,5,5,2,2,5,2,2,5,2,2,2,
			2,5,5,2,2,5,5,2,5,2,2,2,2,2,2,2,5,2,2,5,5,2,5,5,5,5,2,5,2,5,5,5,2,5,5,2,5,2,2,5,2,2,5,2,2,5,2,
			5,2,5,2,2,5,2,5,2,5,2,5,5,5,2,2,2,5,2,2,2,2,5,2,2,2,2,2,5,2,2,5,2,2,2,2,2,5,5,2,5,2,2,2,2,2,2,
			2,5,5,2,2,2,5,2,2,2,2,2,2,5,2,5,2,2,2,5,2,2,2,2,5,5,2,2,5,2,5,2,2,2,2,2,2,2,2,2,5,2,2,2,2,2,2,
			2,5,2,5,2,2,2,2,5,5,5,5,2,5,2,5,5,2,2,5,2,5,2,2,5,5,5,2,2,2,5,2,2,5,2,5,5,5,2,5
		};

		/// <summary>
		/// Adds one to the shared counter on each call; the counter starts at zero.
		/// </summary>
		internal static void TickCounter()
		{
			SBSSHServer.__Global.G_TickCounter = SBSSHServer.__Global.G_TickCounter + 1;
		}

		/// <summary>
		/// Returns the larger argument; on a tie A is returned, so Max(3, 3) gives A and Max(2, 7)
		/// gives 7.
		/// </summary>
		internal static int Max(int A, int B)
		{
			int result;
			if (A >= B)
				result = A;
			else
				result = B;
			return result;
		}

		/// <summary>
		/// Builds a 4-byte big-endian length followed by the bytes, adding a zero byte when the top
		/// bit is set so the value reads as non-negative, as in the SSH mpint layout. Example: S =
		/// {0x80, 0x01} gives L = 3 and the result 00 00 00 03 00 80 01.
		/// </summary>
		internal static byte[] WriteInt(byte[] S)
		{
			byte[] zeroByte;
			int dataLength;
			// A null array is treated as length zero, so only a zero length header is built for
			// it.
			if (S != null)
				dataLength = ((System.Array)S).Length;
			else
				dataLength = 0;
			int L = dataLength;
			bool flag = false;
			int checkLength;
			if (S != null)
				checkLength = ((System.Array)S).Length;
			else
				checkLength = 0;
			// A first byte of 128 or more would read as negative, so one extra zero byte is
			// counted in the length and inserted later.
			if (checkLength > 0 && S[0] >= 128)
			{
				L++;
				flag = true;
			}
			byte[] header, buffer = null;
			byte[] result;
			SBUtils.__Global.SetLength(ref buffer, 4);
			// The length is written most significant byte first; L = 300 gives 00 00 01 2C.
			buffer[0] = (byte)(L >> 24);
			buffer[1] = (byte)(L >> 16 & 255);
			buffer[2] = (byte)(L >> 8 & 255);
			buffer[3] = (byte)(L & 255);
			header = buffer;
			if (flag)
			{
				zeroByte = SBUtils.__Global.GetByteArrayFromByte((byte)0);
				result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { header, zeroByte, S });
				SBUtils.__Global.ReleaseArray(ref zeroByte);
			}
			else
				result = SBUtils.__Global.SBConcatArrays(header, S);
			// The temporary header is released once the concatenation has produced the result.
			SBUtils.__Global.ReleaseArray(ref header);
			return result;
		}

		/// <summary>
		/// Maps an authentication method name to a distinct value by comparing byte content: none
		/// gives 0 (matching SSH_AUTH_TYPE_NONE), publickey 2, password 4, hostbased 8,
		/// keyboard-interactive 16. Any other name returns -1.
		/// </summary>
		internal static int LookupAuthMethod(byte[] n)
		{
			int result = -1;
			if (SBUtils.__Global.CompareContent(n, SBSSHConstants.__Global.SSH_CONST_BUF_NONE))
				result = 0;
			else
				if (SBUtils.__Global.CompareContent(n, SBSSHConstants.__Global.SSH_CONST_BUF_PUBLICKEY))
					result = 2;
				else
					if (SBUtils.__Global.CompareContent(n, SBSSHConstants.__Global.SSH_CONST_BUF_PASSWORD))
						result = 4;
					else
						if (SBUtils.__Global.CompareContent(n, SBSSHConstants.__Global.SSH_CONST_BUF_HOSTBASED))
							result = 8;
						else
							if (SBUtils.__Global.CompareContent(n, SBSSHConstants.__Global.SSH_CONST_BUF_KEYBOARD_INTERACTIVE))
								result = 16;
			return result;
		}
	}

	#endregion

	#region Unit SBSSHServer

	/// <summary>
	/// Inherits every static member and constant of __Global and adds nothing.
	/// </summary>
	public class Unit : SBSSHServer.__Global
	{
	}

	#endregion

	#region TElSSHServerTunnelConnection

	/// <summary>
	/// Server-side channel that buffers outgoing bytes and hands them to the owning TElSSHServer
	/// within the peer's window and packet limits.
	/// </summary>
	public class TElSSHServerTunnelConnection : SBSSHCommon.TElSSHTunnelConnection
	{
		internal bool FServerPF = false;
		internal bool FX11F = false;
		internal string FX11Host;
		internal int FX11Port = 0;
		internal bool FSessionRequested = false;
		internal bool FSessionCompleted = false;
		/// <summary>
		/// Set when a send happened during key negotiation, so the bytes were left in the buffer
		/// instead of being sent.
		/// </summary>
		internal bool FAppDataCachedDuringKeyRenegotiation = false;
		/// <summary>
		/// Stored here and exposed through DefaultWindowSize and MinWindowSize; this class sets
		/// them only through those properties.
		/// </summary>
		internal int FDefaultWindowSize = 0;
		internal int FMinWindowSize = 0;
		/// <summary>
		/// Each of these event overrides passes straight to the base class unchanged.
		/// </summary>
		protected internal override  void DoData(byte[] Buffer)
		{
			base.DoData(Buffer);
		}

		protected internal override  void DoExtendedData(byte[] Buffer)
		{
			base.DoExtendedData(Buffer);
		}

		protected internal override  void DoClose(SBSSHCommon.TSSHCloseType CloseType)
		{
			base.DoClose(CloseType);
		}

		protected internal override  void DoWindowChanged(int Cols, int Rows, int Width, int Height)
		{
			base.DoWindowChanged(Cols, Rows, Width, Height);
		}

		protected internal override  void DoEOF(ref bool CloseChannel)
		{
			base.DoEOF(ref CloseChannel);
		}

		/// <summary>
		/// These properties wrap the base class accessor methods; Parent is expected to be a
		/// TElSSHServer, because the send methods cast it to one.
		/// </summary>
		protected internal SBSSHCommon.TElSSHClass Parent { get {return GetParent();} set {SetParent(value);} }

		protected internal uint LocalChannel { get {return GetLocalChannel();} set {SetLocalChannel(value);} }

		protected internal uint RemoteChannel { get {return GetRemoteChannel();} set {SetRemoteChannel(value);} }

		protected internal bool LocalChannelClosed { get {return GetLocalChannelClosed();} set {SetLocalChannelClosed(value);} }

		protected internal bool RemoteChannelClosed { get {return GetRemoteChannelClosed();} set {SetRemoteChannelClosed(value);} }

		protected internal int InternalType { get {return GetInternalType();} set {SetInternalType(value);} }

		protected internal int InternalState { get {return GetInternalState();} set {SetInternalState(value);} }

		/// <summary>
		/// The exit values are write-only here; they are stored through the base setters.
		/// </summary>
		protected internal int ExitStatus { set {SetExitStatus(value);} }

		protected internal string ExitSignal { set {SetExitSignal(value);} }

		protected internal string ExitMessage { set {SetExitMessage(value);} }

		protected internal SBSSHCommon.TSSHCloseType CloseType { get {return GetCloseType();} set {SetCloseType(value);} }

		protected internal uint WindowSize { get {return GetWindowSize();} set {SetWindowSize(value);} }

		protected internal int MaxPacketSize { get {return GetMaxPacketSize();} set {SetMaxPacketSize(value);} }

		protected internal bool CloseWhenDataIsSent { get {return GetCloseWhenDataIsSent();} set {SetCloseWhenDataIsSent(value);} }

		protected internal bool SendEOFWhenDataIsSent { get {return GetSendEOFWhenDataIsSent();} set {SetSendEOFWhenDataIsSent(value);} }

		/// <summary>
		/// A null buffer is sent as zero bytes from offset zero.
		/// </summary>
		public override  void SendData(byte[] Buffer)
		{
			SendData(Buffer, 0, Buffer != null ? ((System.Array)Buffer).Length : 0);
		}

		/// <summary>
		/// Appends Size bytes from Buffer to the window buffer, then drains as much as the peer's
		/// window and packet size allow; anything left stays queued for a later call.
		/// </summary>
		public override  void SendData(byte[] Buffer, int Offset, int Size)
		{
			SBSSHServer.TElSSHServerTunnelConnection self = this;
			if ((SBDumper.__Global.Dumper != null) && (!(SBDumper.__Global.Dumper.Level
				 == SBDumper.TSBDumperDetailLevel.ddlNone)))
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, @"", @"SSH", @"SBSSHServer",
					@"TElSSHServer", @"SendData", Buffer, Offset, Size);

			// FLockFlag marks the object as busy; if FDirtyFlag is set during the call, Dispose
			// runs in the finally block rather than mid-send.
			FDirtyFlag = false;
			FLockFlag = true;
			try
			{
				// Once either side has closed or EOF has been sent, the data is dropped without
				// error.
				if ((self.LocalChannelClosed || self.RemoteChannelClosed) || self.EOFSent)
					return;
				((SBSSHServer.TElSSHServer) self.Parent).GetSharedResource().WaitToWrite();
				try
				{
					uint a, b = (uint)this.GetWindowBufferLength();
					this.SetWindowBufferLength((int)b + Size);
					SBUtils.__Global.SBMove(Buffer, Offset, this.FWindowBuffer, (int)b, Size);
					// During key negotiation nothing is sent; the bytes stay buffered and the flag
					// records that.
					if (!((SBSSHServer.TElSSHServer) self.Parent).FNegotiationInProgress)
					{
						// Each pass sends the smallest of buffered bytes, window and packet size.
						// Example: 1000 buffered, window 700, packet 512 sends 512, then 188, and
						// leaves 300 queued with the window at 0.
						while ((this.GetWindowBufferLength() > 0) && (self.WindowSize != 0))
						{
							a = SBUtils.__Global.Min((uint)this.GetWindowBufferLength(), self.WindowSize);
							a = SBUtils.__Global.Min(a, (uint)self.MaxPacketSize);
							if (a > 0)
							{
								((SBSSHServer.TElSSHServer) self.Parent).SendTunnelData(self.RemoteChannel, this.FWindowBuffer, 0, (int)a);
								// The unsent tail is shifted to the front of the buffer so the
								// next chunk always starts at offset zero.
								SBUtils.__Global.SBMove(this.FWindowBuffer, (int)a, this.FWindowBuffer, 0, this.GetWindowBufferLength()
									 - (int)a);
								this.SetWindowBufferLength(this.GetWindowBufferLength() - (int)a);
								self.WindowSize = self.WindowSize - a;
							}
						}
						// EOF follows only after the buffer is empty, so no queued data comes
						// after it.
						if (self.SendEOFWhenDataIsSent && (this.GetWindowBufferLength() == 0))
						{
							((SBSSHServer.TElSSHServer) self.Parent).SendTunnelEOF(self.RemoteChannel
								);
							this.FEOFSent = true;
						}
						// The local close event fires before the parent is asked to close the
						// tunnel.
						if (self.CloseWhenDataIsSent && (this.GetWindowBufferLength() == 0))
						{
							DoClose(SBSSHCommon.TSSHCloseType.ctReturn);
							((SBSSHServer.TElSSHServer) self.Parent).CloseTunnel((SBSSHCommon.TElSSHTunnelConnection
								) this, false);
						}
					}
					else
						FAppDataCachedDuringKeyRenegotiation = true;
				}
				finally
				{
					((SBSSHServer.TElSSHServer) self.Parent).GetSharedResource().Done();
				}
			}
			finally
			{
				FLockFlag = false;
				if (FDirtyFlag)
					self.Dispose();
			}
		}

		/// <summary>
		/// Sending from two buffers in one call is refused with an error.
		/// </summary>
		public override  void SendData(byte[] Buffer1, int Offset1, int Size1, byte[] Buffer2, int Offset2, int Size2)
		{
			throw new SBSSHCommon.EElSSHError("Unsupported feature");
		}

		public override  void SendExtendedData(byte[] Buffer)
		{
			SendExtendedData(Buffer, 0, Buffer != null ? ((System.Array)Buffer).Length : 0);
		}

		/// <summary>
		/// Same locking and deferred disposal as SendData, but the bytes go through the extended
		/// data buffer and the parent's extended data send.
		/// </summary>
		public override  void SendExtendedData(byte[] Buffer, int Offset, int Size)
		{
			SBSSHServer.TElSSHServerTunnelConnection self = this;
			FDirtyFlag = false;
			FLockFlag = true;
			try
			{
				if (self.LocalChannelClosed || self.RemoteChannelClosed)
					return;
				((SBSSHServer.TElSSHServer) self.Parent).GetSharedResource().WaitToWrite();
				try
				{
					uint sz1, sz2;
					if (!((SBSSHServer.TElSSHServer) self.Parent).FNegotiationInProgress)
					{
						// The new bytes are appended to the extended buffer, so data queued earlier goes
						// out first. Each pass sends the largest chunk that fits the unsent data, the
						// peer's remaining window and its maximum packet size. Example: Size 500 with a
						// window of 200 sends 200 now and leaves 300 queued.
						sz2 = (uint)this.GetExtWindowBufferLength();
						this.SetExtWindowBufferLength((int)sz2 + Size);
						SBUtils.__Global.SBMove(Buffer, Offset, this.FExtWindowBuffer, (int)sz2, Size);
						while ((this.GetExtWindowBufferLength() > 0) && (self.WindowSize != 0))
						{
							sz1 = SBUtils.__Global.Min((uint)this.GetExtWindowBufferLength(), self.WindowSize);
							sz1 = SBUtils.__Global.Min(sz1, (uint)self.MaxPacketSize);
							((SBSSHServer.TElSSHServer) self.Parent).SendTunnelExtendedData(self.RemoteChannel
								, this.FExtWindowBuffer, 0, (int)sz1);
							SBUtils.__Global.SBMove(this.FExtWindowBuffer, (int)sz1, this.FExtWindowBuffer, 0
								, this.GetExtWindowBufferLength() - (int)sz1);
							this.SetExtWindowBufferLength(this.GetExtWindowBufferLength() - (int)sz1);
							self.WindowSize = self.WindowSize - sz1;
						}
					}
					else
					{
						sz2 = (uint)this.GetWindowBufferLength();
						this.SetWindowBufferLength((int)sz2 + Size);
						SBUtils.__Global.SBMove(Buffer, Offset, this.FWindowBuffer, (int)sz2, Size);
						FAppDataCachedDuringKeyRenegotiation = true;
					}
				}
				finally
				{
					((SBSSHServer.TElSSHServer) self.Parent).GetSharedResource().Done();
				}
			}
			finally
			{
				FLockFlag = false;
				if (FDirtyFlag)
					self.Dispose();
			}
		}

		/// <summary>
		/// True only while both ends are open, no EOF has been sent and fewer bytes are queued than
		/// the window allows; 100 queued against a window of 100 gives false.
		/// </summary>
		public override  bool CanSend()
		{
			SBSSHServer.TElSSHServerTunnelConnection self = this;
			bool result = !(self.LocalChannelClosed || self.RemoteChannelClosed)
				 && ((uint)this.GetWindowBufferLength() < self.WindowSize && !self.EOFSent);
			return result;
		}

		/// <summary>
		/// Tells the peer to enlarge its window by BytesToAdd, under the parent's write lock;
		/// nothing is sent once either side has closed.
		/// </summary>
		public void SendWindowAdjust(int BytesToAdd)
		{
			SBSSHServer.TElSSHServerTunnelConnection self = this;
			FDirtyFlag = false;
			FLockFlag = true;
			try
			{
				if (self.LocalChannelClosed || self.RemoteChannelClosed)
					return;
				((SBSSHServer.TElSSHServer) self.Parent).GetSharedResource().WaitToWrite();
				try
				{
					((SBSSHServer.TElSSHServer) self.Parent).SSH2SendChannelWindowAdjust(this.FRemoteChannel
						, (uint)BytesToAdd);
				}
				finally
				{
					((SBSSHServer.TElSSHServer) self.Parent).GetSharedResource().Done();
				}
			}
			finally
			{
				FLockFlag = false;
				if (FDirtyFlag)
					self.Dispose();
			}
		}

		/// <summary>
		/// Passes the base value through unchanged, as does GetExtWindowBufferLength below.
		/// </summary>
		public override  int GetWindowBufferLength()
		{
			int result = base.GetWindowBufferLength();
			return result;
		}

		public override  int GetExtWindowBufferLength()
		{
			int result = base.GetExtWindowBufferLength();
			return result;
		}

		public int LocalWindowSize { get {return GetLocalWindowSize();} set {SetLocalWindowSize(value);} }

		public int DefaultWindowSize { get {return FDefaultWindowSize;} set {FDefaultWindowSize = value;} }

		public int MinWindowSize { get {return FMinWindowSize;} set {FMinWindowSize = value;} }

		/// <summary>
		/// Returns the shared MetaClass so code holding only the base type can create this
		/// server-side class.
		/// </summary>
		public override  SBSSHCommon.TElSSHTunnelConnection.MetaClass GetMetaClass()
		{
			return SBSSHServer.TElSSHServerTunnelConnection.MetaClass.Instance;
		}

		public TElSSHServerTunnelConnection() : base()
		{
		}

		public new class MetaClass : SBSSHCommon.TElSSHTunnelConnection.MetaClass
		{
			/// <summary>
			/// One shared instance; the constructor is protected, so no other can be created from
			/// outside the class and its subclasses.
			/// </summary>
			public static readonly SBSSHServer.TElSSHServerTunnelConnection.MetaClass Instance =
				new SBSSHServer.TElSSHServerTunnelConnection.MetaClass();

			protected MetaClass() : base()
			{
			}

			public override  System.Type ActualType()
			{
				return typeof(SBSSHServer.TElSSHServerTunnelConnection);
			}

			public override  object @new()
			{
				return new SBSSHServer.TElSSHServerTunnelConnection();
			}
		}
	}

	#endregion

	#endregion
}

namespace SBSSHServer
{
	#region Internal classes

	#region TElSSHServerAdditionalSettings

	/// <summary>
	/// SBSSHServer configuration options.
	/// </summary>
	public class TElSSHServerAdditionalSettings
		: SBBaseClasses.TSBDisposableBase
	{
		protected internal int FOperationStatusCode;
		protected internal string FOperationStatusString;
		protected internal bool FUseKexHashAlgorithmForInnerHash;

		/// <summary/>
		public TElSSHServerAdditionalSettings() : base()
		{
			// Defaults: status code -1, an empty status string, and the inner-hash option switched
			// off.
			FOperationStatusCode = -1;
			FOperationStatusString = @"";
			FUseKexHashAlgorithmForInnerHash = false;
		}

		/// <summary>
		/// Integer operation results code.
		/// </summary>
		public int OperationStatusCode
		{
			get { return FOperationStatusCode; }
			set { FOperationStatusCode = value; }
		}

		/// <summary>
		/// String operation results code.
		/// </summary>
		public string OperationStatusString
		{
			get { return FOperationStatusString; }
			set { FOperationStatusString = value; }
		}

		/// <summary>
		/// Makes the server use KEX Hash algorithm for calculating inner
		/// hash for asymmetric ciphers (RSA or DSS).
		/// </summary>
		public bool UseKexHashAlgorithmForInnerHash
		{
			get { return FUseKexHashAlgorithmForInnerHash; }
			set { FUseKexHashAlgorithmForInnerHash = value; }
		}

	}

	#endregion


	#region TElSSHPendingKeys

	/// <summary>
	/// Contains session`s encryption keys.
	/// </summary>
	internal class TElSSHPendingKeys
	{
		/// <summary>
		/// Plain holder for six byte arrays with no logic of its own; whoever fills the fields
		/// decides their contents.
		/// </summary>
		internal byte[] IVCS;
		internal byte[] IVSC;
		internal byte[] EKCS;
		internal byte[] EKSC;
		internal byte[] IKCS;
		internal byte[] IKSC;

		/// <summary/>
		public TElSSHPendingKeys() : base()
		{
		}
	}

	#endregion

	#region TElSSHServerForwarding

	/// <summary>
	/// Holds a host name and port pair as a disposable object, with no behaviour beyond the base
	/// class.
	/// </summary>
	internal class TElSSHServerForwarding : SBBaseClasses.TSBDisposableBase
	{
		internal string Host;
		internal int Port;
		public TElSSHServerForwarding() : base()
		{
		}
	}

	#endregion

	#endregion
}
