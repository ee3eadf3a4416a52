using System;
using System.Threading;
using SBBaseClasses;
using SBSSHHandlers;

namespace SBSSHCommon
{
	/// <summary>
	/// Base of the handlers that serve one SSH channel (a subsystem such as publickey, or a
	/// forwarded connection): the channel's incoming data is queued for ReceiveData, SendData
	/// writes to the channel, and Run drives Initialize, Execute and NFinalize. A handler made
	/// with Delayed = false starts running at once on its own TElSSHSubsystemThread; with
	/// Delayed = true the owner calls Run when it chooses.
	/// </summary>
	public abstract class TElCustomSSHSubsystemHandler : TSBDisposableBase
	{
		protected TElSSHTunnelConnection FConnection;

		private readonly object FLock = new object();

		private byte[] FInput = new byte[0];

		private int FInputLength;

		private volatile bool FTerminated;

		private volatile bool FConnected;

		private TElSSHSubsystemThread FThread;

		protected TElCustomSSHSubsystemHandler()
		{
		}

		protected TElCustomSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
		{
			FConnection = Connection;
			if (FConnection != null)
			{
				FConnected = true;
				FConnection.OnData += ConnectionData;
				FConnection.OnClose += ConnectionClose;
			}
			if (!Delayed)
			{
				FThread = new TElSSHSubsystemThread(this);
				FThread.Start();
			}
		}

		private void ConnectionData(object Sender, byte[] Buffer)
		{
			if (Buffer == null || Buffer.Length == 0)
				return;
			lock (FLock)
			{
				if (FInput.Length < FInputLength + Buffer.Length)
					Array.Resize(ref FInput, Math.Max(FInputLength + Buffer.Length, FInput.Length * 2));
				Array.Copy(Buffer, 0, FInput, FInputLength, Buffer.Length);
				FInputLength += Buffer.Length;
				Monitor.PulseAll(FLock);
			}
		}

		private void ConnectionClose(object Sender, TSSHCloseType CloseType)
		{
			lock (FLock)
			{
				FConnected = false;
				Monitor.PulseAll(FLock);
			}
		}

		/// <summary>The handler's work; returns when the channel or the handler ends.</summary>
		protected abstract void Execute();

		protected virtual void Initialize()
		{
		}

		protected virtual void NFinalize()
		{
		}

		public abstract TSBSSHSubsystemHandlerType HandlerType();

		/// <summary>Initialize, Execute, NFinalize (also when Execute throws).</summary>
		public void Run()
		{
			Initialize();
			try
			{
				Execute();
			}
			finally
			{
				NFinalize();
			}
		}

		/// <summary>Asks Execute to stop; a waiting WaitForInputData returns.</summary>
		public void Terminate()
		{
			lock (FLock)
			{
				FTerminated = true;
				Monitor.PulseAll(FLock);
			}
		}

		/// <summary>
		/// Whether the handler should stop: after Terminate, or when OnTerminateRequest (asked on
		/// each check) agrees to stop.
		/// </summary>
		protected bool Terminated()
		{
			if (!FTerminated && FOnTerminateRequest != null)
			{
				bool stop = false;
				FOnTerminateRequest(this, ref stop);
				if (stop)
					FTerminated = true;
			}
			return FTerminated;
		}

		private TSBSSHSubsystemHandlerTerminateRequest FOnTerminateRequest;

		/// <summary>Lets the owner (e.g. the thread running the handler) ask it to stop.</summary>
		public event TSBSSHSubsystemHandlerTerminateRequest OnTerminateRequest
		{
			add { FOnTerminateRequest += value; }
			remove { FOnTerminateRequest -= value; }
		}

		/// <summary>Whether the channel is still open (no close seen).</summary>
		public bool Connected
		{
			get { return FConnected; }
		}

		/// <summary>Bytes received and not yet read.</summary>
		protected int ReceiveLength()
		{
			lock (FLock)
				return FInputLength;
		}

		/// <summary>Waits up to Timeout ms for unread input; true when there is some.</summary>
		protected bool WaitForInputData(int Timeout)
		{
			lock (FLock)
			{
				if (FInputLength == 0 && FConnected && !FTerminated)
					Monitor.Wait(FLock, Timeout < 0 ? System.Threading.Timeout.Infinite : Timeout);
				return FInputLength > 0;
			}
		}

		/// <summary>
		/// Moves Size received bytes into Buffer at Offset, waiting for them while the channel is
		/// open and the handler runs; returns how many were moved (fewer only when the channel
		/// closed or the handler was terminated meanwhile).
		/// </summary>
		protected int ReceiveData(ref byte[] Buffer, int Offset, int Size)
		{
			lock (FLock)
			{
				while (FInputLength < Size && FConnected && !FTerminated)
					Monitor.Wait(FLock, 100);
				int n = Math.Min(Size, FInputLength);
				if (n <= 0)
					return 0;
				if (Buffer == null || Buffer.Length < Offset + n)
					Array.Resize(ref Buffer, Offset + n);
				Array.Copy(FInput, 0, Buffer, Offset, n);
				Array.Copy(FInput, n, FInput, 0, FInputLength - n);
				FInputLength -= n;
				return n;
			}
		}

		protected void SendData(byte[] Buffer, int Offset, int Size)
		{
			if (FConnection != null && Size > 0)
				FConnection.SendData(Buffer, Offset, Size);
		}

		public TElSSHTunnelConnection Connection
		{
			get { return FConnection; }
		}

		public override void Destroy()
		{
			Terminate();
			if (FConnection != null)
			{
				FConnection.OnData -= ConnectionData;
				FConnection.OnClose -= ConnectionClose;
			}
			base.Destroy();
		}

		public virtual TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return TElCustomSSHSubsystemHandler.MetaClass.Instance;
		}

		/// <summary>Class reference of a handler type: creates handlers for a connection.</summary>
		public class MetaClass
		{
			public static readonly TElCustomSSHSubsystemHandler.MetaClass Instance = new TElCustomSSHSubsystemHandler.MetaClass();

			protected MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElCustomSSHSubsystemHandler);
			}

			public virtual object @new()
			{
				throw new InvalidOperationException("Cannot create an instance of an abstract handler class");
			}

			public virtual object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				throw new InvalidOperationException("Cannot create an instance of an abstract handler class");
			}
		}
	}
}

namespace SBSSHHandlers
{
	/// <summary>Runs a subsystem handler on its own background thread.</summary>
	public class TElSSHSubsystemThread
	{
		private readonly SBSSHCommon.TElCustomSSHSubsystemHandler FHandler;

		private readonly Thread FThread;

		public TElSSHSubsystemThread(SBSSHCommon.TElCustomSSHSubsystemHandler Handler)
		{
			FHandler = Handler;
			FThread = new Thread(FHandler.Run);
			FThread.IsBackground = true;
		}

		public void Start()
		{
			FThread.Start();
		}

		/// <summary>Makes the handler stop; the thread ends when Execute returns.</summary>
		public void Abort()
		{
			FHandler.Terminate();
		}

		public SBSSHCommon.TElCustomSSHSubsystemHandler Handler
		{
			get { return FHandler; }
		}
	}
}
