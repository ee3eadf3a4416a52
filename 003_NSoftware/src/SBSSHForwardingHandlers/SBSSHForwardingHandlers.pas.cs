/*
 * Supplies the socket side of TCP forwarding over an SSH tunnel as subclasses that fill in the
 * connect, disconnect, readable, connected, read and write hooks of
 * TElCustomSocketForwardingSSHSubsystemHandler. Two parallel families share one pattern. A base
 * class holds FSocket and does the I/O. A client subclass creates its own TElSocket in Initialize
 * and connects it to Host and Port. A server subclass gets its socket through the Socket property
 * and its connect hook does nothing. Each class has a nested MetaClass singleton, returned by
 * GetMetaClass, that reports the concrete type and constructs new instances of it.
 */
using System;
using SBSSHForwardingHandlers;
using SBBaseClasses;
using SBUtils;
using SBSSHKeyUtils;
using SBSSHHandlers;
using SBSSHChannels;
using SBSocket;
using SBSSHConstants;
using SBSSHTypes;
using SBSSHStatus;
using SBSSHPacket;
using SBSSHExtentions;
using SBSSHTunnelCommon;
using SBSSHCommon;
using System.Runtime.CompilerServices;

namespace SBSSHForwardingHandlers
{
	class TElClientTCPForwardingSSHSubsystemHandler : TElTCPForwardingSSHSubsystemHandler
	{
		/// <summary>
		/// Socket created in Initialize and freed in NFinalize. The same object is also stored in
		/// the inherited FSocket, so the parent's I/O hooks operate on it.
		/// </summary>
		new private TElSocket FClientSocket;
		
		/// <summary>
		/// Connects to the forwarding target using Host, Port and FTimeout from the base handler.
		/// Initialize must have run first, or FClientSocket is null.
		/// </summary>
		protected override void SocketConnect()
		{
			FClientSocket.Address = Host;
			FClientSocket.Port = Port;
			FClientSocket.Connect(FTimeout);
		}
		
		protected override void Initialize()
		{
			base.Initialize();
			FClientSocket = new TElSocket();
			// Pointing FSocket at the new socket lets the parent's read, write and state hooks use
			// it, while only this class creates and frees it.
			FSocket = FClientSocket;
		}
		
		protected override void NFinalize()
		{
			// FreeAndNil takes an object by reference, so the field is copied to a local, freed
			// and nulled there, and the null is written back to FClientSocket.
			object clientSocket = FClientSocket;
			SBUtils.__Global.FreeAndNil(ref clientSocket);
			FClientSocket = (TElSocket)clientSocket;
		}

		/// <summary>
		/// Returns this class's singleton metaclass, so code that holds only a handler reference
		/// can create more handlers of the same concrete type.
		/// </summary>
		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public TElClientTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}
		
		public TElClientTCPForwardingSSHSubsystemHandler()
			: base()
		{
		}
		
		new public class MetaClass : TElTCPForwardingSSHSubsystemHandler.MetaClass
		{
			/// <summary>
			/// Single shared instance, built once by the static constructor; the protected
			/// constructor keeps code outside the hierarchy from making more.
			/// </summary>
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
		
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElClientTCPForwardingSSHSubsystemHandler);
			}
			
			/// <summary>
			/// Factory methods that mirror the two public constructors, so a caller holding the
			/// metaclass gets this handler type without naming it.
			/// </summary>
			public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElClientTCPForwardingSSHSubsystemHandler(Connection, Delayed);
			}
			
			public override object @new()
			{
				return new TElClientTCPForwardingSSHSubsystemHandler();
			}
		}
	}
	
	class TElTCPForwardingSSHSubsystemHandler : TElCustomSocketForwardingSSHSubsystemHandler
	{
		/// <summary>
		/// Socket that every hook below reads from and writes to. A subclass assigns it, either in
		/// Initialize or through Socket, and it must be set before any I/O hook runs.
		/// </summary>
		protected TElSocket FSocket;
		protected override void SocketDisconnect()
		{
			try
			{
				// Close failures go to DefaultExceptionHandler. The exception is rethrown only
				// when that handler returns true; otherwise it is swallowed and disconnect returns
				// normally.
				FSocket.Close(true);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
			}
		}
		
		protected override bool SocketReadable(int Timeout)
		{
			// Passes the caller's Timeout straight to CanReceive, unlike SocketRead and
			// SocketWrite, which use the handler's Timeout property.
			bool result = FSocket.CanReceive(Timeout);
			return result;
		}
		
		protected override bool SocketConnected()
		{
			// Connected only when the socket state is exactly Connected; any other state counts as
			// not connected.
			bool result = FSocket.State == TSBSocketState.Connected;
			return result;
		}
		
		protected override void SocketWrite(byte[] Buffer, int Offset, int Size)
		{
			// Sends until all Size bytes are out, advancing P and shrinking Size by the W bytes
			// each Send reports. For example, with Offset 10 and Size 100, a first send of 60
			// leaves P at 70 and Size at 40 for the next call. A send of zero bytes ends the loop
			// so it cannot spin, leaving the rest unsent with no error raised here.
			int P = Offset;
			int W = 0;    
			while (Size > 0)
			{
				FSocket.Send(Buffer, P, Size, Timeout, ref W);
				P += W;
				Size -= W;
				if (W == 0)
				{
					break;
				}
			}
		}
		
		protected override int SocketRead(ref byte[] Buffer, int Size)
		{
			int result = 0;            
			// Receive reports the number of bytes read through its last argument, and that count
			// is what the caller gets back.
			FSocket.Receive(ref Buffer, Size, Timeout, ref result);
			return result;
		}

		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public TElTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}
		
		public TElTCPForwardingSSHSubsystemHandler()
			: base()
		{
		}
		
		new public class MetaClass : TElCustomSocketForwardingSSHSubsystemHandler.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
		
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElTCPForwardingSSHSubsystemHandler);
			}
			
			public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElTCPForwardingSSHSubsystemHandler(Connection, Delayed);
			}
			
			public override object @new()
			{
				return new TElTCPForwardingSSHSubsystemHandler();
			}
		}
	}

	/// <summary>
	/// Server-side handler in the builtin family: the socket is supplied from outside through
	/// Socket, so there is nothing to connect.
	/// </summary>
	public class TElBuiltinServerTCPForwardingSSHSubsystemHandler : TElBuiltinTCPForwardingSSHSubsystemHandler
	{
		/// <summary>
		/// Left empty because this class never opens a connection; the socket assigned through
		/// Socket is used in whatever state it is in.
		/// </summary>
		protected override void SocketConnect()
		{
		}

		/// <summary>
		/// Must be assigned before any I/O hook runs, since nothing in this class creates a socket.
		/// </summary>
		public TElSocket Socket
		{
			get { return FSocket; }
			set { FSocket = value; }
		}

		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public TElBuiltinServerTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}
		
		public TElBuiltinServerTCPForwardingSSHSubsystemHandler()
			: base()
		{
		}
		
		new public class MetaClass : TElBuiltinTCPForwardingSSHSubsystemHandler.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
		
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltinServerTCPForwardingSSHSubsystemHandler);
			}
			
			public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElBuiltinServerTCPForwardingSSHSubsystemHandler(Connection, Delayed);
			}
			
			public override object @new()
			{
				return new TElBuiltinServerTCPForwardingSSHSubsystemHandler();
			}
		}
	}

	public class TElBuiltinTCPForwardingSSHSubsystemHandler : TElCustomSocketForwardingSSHSubsystemHandler
	{
		protected TElSocket FSocket;

		/// <summary>
		/// Unlike the other family's disconnect, this calls Close(false) with no exception
		/// handling, so any failure from Close reaches the caller.
		/// </summary>
		protected override void SocketDisconnect()
		{
			FSocket.Close(false);
		}

		protected override bool SocketReadable(int Timeout)
		{
			bool result = FSocket.CanReceive(Timeout);
			return result;
		}

		protected override bool SocketConnected()
		{
			bool result = FSocket.State == TSBSocketState.Connected;
			return result;
		}

		/// <summary>
		/// Same partial-send loop as the non-builtin SocketWrite: it advances by each reported
		/// count and stops early if a send moves zero bytes.
		/// </summary>
		protected override void SocketWrite(byte[] Buffer, int Offset, int Size)
		{
			int P = Offset;
			int W = 0;    
			while (Size > 0)
			{
				FSocket.Send(Buffer, P, Size, Timeout, ref W);
				P += W;
				Size -= W;
				if (W == 0)
				{
					break;
				}
			}
		}
		
		protected override int SocketRead(ref byte[] Buffer, int Size)
		{
			int result = 0;            
			FSocket.Receive(ref Buffer, Size, Timeout, ref result);
			return result;
		}

		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public TElBuiltinTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}
		
		public TElBuiltinTCPForwardingSSHSubsystemHandler()
			: base()
		{
		}
		
		new public class MetaClass : TElCustomSocketForwardingSSHSubsystemHandler.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
		
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltinTCPForwardingSSHSubsystemHandler);
			}
			
			public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElBuiltinTCPForwardingSSHSubsystemHandler(Connection, Delayed);
			}
			
			public override object @new()
			{
				return new TElBuiltinTCPForwardingSSHSubsystemHandler();
			}
		}
	}

	/// <summary>
	/// Server-side handler in the non-builtin family; like the builtin server, it never connects
	/// and relies on a socket assigned through Socket.
	/// </summary>
	class TElServerTCPForwardingSSHSubsystemHandler : TElTCPForwardingSSHSubsystemHandler
	{
		protected override void SocketConnect()
		{
		}

		public TElSocket Socket
		{
			get { return FSocket; }
			set { FSocket = value; }
		}

		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public TElServerTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}
		
		public TElServerTCPForwardingSSHSubsystemHandler()
			: base()
		{
		}
		
		new public class MetaClass : TElTCPForwardingSSHSubsystemHandler.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
		
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElServerTCPForwardingSSHSubsystemHandler);
			}
			
			public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElServerTCPForwardingSSHSubsystemHandler(Connection, Delayed);
			}
			
			public override object @new()
			{
				return new TElServerTCPForwardingSSHSubsystemHandler();
			}
		}
	}
	/// <summary>
	/// Client handler in the builtin family, creating and owning its own socket in the same way as
	/// TElClientTCPForwardingSSHSubsystemHandler.
	/// </summary>
	class TElBuiltinClientTCPForwardingSSHSubsystemHandler : TElBuiltinTCPForwardingSSHSubsystemHandler
	{
		new private TElSocket FClientSocket;
		
		protected override void SocketConnect()
		{
			FClientSocket.Address = Host;
			FClientSocket.Port = Port;
			// Connect is called with 0 here, instead of the FTimeout value that the non-builtin
			// client passes.
			FClientSocket.Connect(0);
		}
		
		protected override void Initialize()
		{
			base.Initialize();
			FClientSocket = new TElSocket();
			FSocket = FClientSocket;
		}
		
		protected override void NFinalize()
		{
			object clientSocket = FClientSocket;
			SBUtils.__Global.FreeAndNil(ref clientSocket);
			FClientSocket = (TElSocket)clientSocket;
			// FSocket pointed at the same freed object, so it is cleared too, leaving the parent's
			// hooks with null rather than a freed socket.
			FSocket = null;
		}

		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public TElBuiltinClientTCPForwardingSSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}
		
		public TElBuiltinClientTCPForwardingSSHSubsystemHandler()
			: base()
		{
		}
		
		new public class MetaClass : TElBuiltinTCPForwardingSSHSubsystemHandler.MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}
		
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltinClientTCPForwardingSSHSubsystemHandler);
			}
			
			public override object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElBuiltinClientTCPForwardingSSHSubsystemHandler(Connection, Delayed);
			}
			
			public override object @new()
			{
				return new TElBuiltinClientTCPForwardingSSHSubsystemHandler();
			}
		}
	}
}
