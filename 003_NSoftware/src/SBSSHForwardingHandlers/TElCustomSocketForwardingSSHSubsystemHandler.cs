using System;
using SBSSHCommon;
using SBSSHHandlers;

namespace SBSSHForwardingHandlers
{
	/// <summary>
	/// Base of the handlers that join an SSH channel to a TCP socket (port forwarding, RFC 4254
	/// section 7): Execute connects the socket, then copies channel data to the socket and socket
	/// data to the channel until either side closes or the handler is terminated; a socket that
	/// closes first closes the channel.
	/// </summary>
	public abstract class TElCustomSocketForwardingSSHSubsystemHandler : TElCustomSSHSubsystemHandler
	{
		protected string FHost = "";

		protected int FPort;

		/// <summary>Socket connect/send/receive timeout in milliseconds.</summary>
		protected int FTimeout = 30000;

		private const int BufferSize = 16384;

		protected TElCustomSocketForwardingSSHSubsystemHandler()
		{
		}

		protected TElCustomSocketForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}

		/// <summary>Connects the socket; a socket handed over already connected needs nothing.</summary>
		protected virtual void SocketConnect()
		{
		}

		protected abstract void SocketDisconnect();

		protected abstract bool SocketReadable(int Timeout);

		protected abstract bool SocketConnected();

		protected abstract void SocketWrite(byte[] Buffer, int Offset, int Size);

		protected abstract int SocketRead(ref byte[] Buffer, int Size);

		public override TSBSSHSubsystemHandlerType HandlerType()
		{
			return TSBSSHSubsystemHandlerType.shtSynchronous;
		}

		protected override void Execute()
		{
			SocketConnect();
			byte[] toSocket = new byte[BufferSize];
			byte[] fromSocket = new byte[BufferSize];
			bool socketClosed = false;
			try
			{
				while (!Terminated() && Connected)
				{
					if (!SocketConnected())
					{
						socketClosed = true;
						break;
					}
					bool moved = false;
					int pending = ReceiveLength();
					if (pending > 0)
					{
						int n = ReceiveData(ref toSocket, 0, Math.Min(pending, toSocket.Length));
						SocketWrite(toSocket, 0, n);
						moved = true;
					}
					if (SocketReadable(moved ? 0 : 10))
					{
						int r = SocketRead(ref fromSocket, fromSocket.Length);
						if (r > 0)
						{
							SendData(fromSocket, 0, r);
							moved = true;
						}
						else
						{
							// readable with nothing to read: the peer closed the socket
							socketClosed = true;
							break;
						}
					}
					if (!moved)
						WaitForInputData(10);
				}
			}
			finally
			{
				SocketDisconnect();
			}
			if (socketClosed && Connected && FConnection != null)
				FConnection.Close(false);
		}

		/// <summary>Host the socket connects to.</summary>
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

		public int Timeout
		{
			get { return FTimeout; }
			set { FTimeout = value; }
		}

		public new class MetaClass : TElCustomSSHSubsystemHandler.MetaClass
		{
			public new static readonly TElCustomSocketForwardingSSHSubsystemHandler.MetaClass Instance = new TElCustomSocketForwardingSSHSubsystemHandler.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElCustomSocketForwardingSSHSubsystemHandler);
			}
		}
	}
}
