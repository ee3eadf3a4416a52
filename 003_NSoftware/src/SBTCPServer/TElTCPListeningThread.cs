using System;
using SBSocket;
using SBThreading;

namespace SBTCPServer
{
	/// <summary>
	/// Listens on the owner's host and port (or port range) and hands each accepted socket to
	/// TElTCPServer.HandleNewConnection until terminated. BoundPort/BoundAddress tell where it
	/// listens once started.
	/// </summary>
	public class TElTCPListeningThread : TElThread
	{
		protected internal TElTCPServer FOwner;
		protected internal TElSocket FSocket;
		private readonly System.Threading.ManualResetEvent FListening = new System.Threading.ManualResetEvent(false);

		public TElTCPListeningThread(bool CreateSuspended) : base(CreateSuspended)
		{
		}

		protected override void Execute()
		{
			try
			{
				FSocket = new TElSocket();
				FSocket.ListenBinding.LocalIntfAddress = FOwner.Host;
				FSocket.ListenBinding.Port = FOwner.Port;
				FSocket.ListenBinding.PortRangeFrom = FOwner.PortRangeFrom;
				FSocket.ListenBinding.PortRangeTo = FOwner.PortRangeTo;
				FSocket.UseIPv6 = FOwner.UseIPv6;
				int Err = FSocket.Bind();
				if (Err == 0)
					Err = FSocket.Listen();
				FListening.Set();
				if (Err != 0)
				{
					FOwner.HandleException(new EElTCPServerError(Err, "Cannot listen on the given address and port"));
					return;
				}
				while (!Terminated)
				{
					if (!FSocket.CanAccept(100))
						continue;
					TElSocket NewSocket = null;
					FSocket.Accept(0, ref NewSocket);
					if (NewSocket == null)
						continue;
					bool Reject = false;
					try
					{
						FOwner.HandleNewConnection(NewSocket, ref Reject);
					}
					catch (Exception E)
					{
						FOwner.HandleException(E);
						Reject = true;
					}
					if (Reject)
					{
						NewSocket.Close(true);
						object o_ = NewSocket;
						SBUtils.__Global.FreeAndNil(ref o_);
					}
				}
			}
			catch (Exception E)
			{
				FListening.Set();
				FOwner.HandleException(E);
			}
			finally
			{
				if (FSocket != null)
					FSocket.Close(true);
			}
		}

		public TElTCPServer Owner
		{
			get { return FOwner; }
			set { FOwner = value; }
		}

		/// <summary>Port listened on (0 until the socket is bound or when binding failed).</summary>
		public int BoundPort
		{
			get { FListening.WaitOne(5000); return FSocket != null ? FSocket.BoundPort : 0; }
		}

		public string BoundAddress
		{
			get { FListening.WaitOne(5000); return FSocket != null ? FSocket.BoundAddress : ""; }
		}
	}
}
