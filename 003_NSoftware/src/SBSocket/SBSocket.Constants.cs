using System;

namespace SBSocket
{
	/// <summary>TElSocket.State values (an int): 0 closed, 1 connecting, 2 created, 3 bound, 4 connected, 5 listening.</summary>
	public static class TSBSocketState
	{
		public const int ssUnconnected = 0;
		public const int ssConnecting = 1;
		public const int ssCreated = 2;
		public const int ssBound = 3;
		public const int ssConnected = 4;
		public const int ssListen = 5;
		public const int Connected = ssConnected;
	}

	/// <summary>TElSocket.SocketType values (an int): 0 stream (TCP), 1 datagram (UDP).</summary>
	public static class TSBSocketType
	{
		public const int stTCP = 0;
		public const int Stream = stTCP;
		public const int stDatagram = 1;
	}

	/// <summary>
	/// Socket states as the redirect receiver reads them: its listening socket is "closed" to a
	/// client until Accept turns it into the connected one ("active").
	/// </summary>
	public static class SocketState
	{
		public const int seClosed = TSBSocketState.ssListen;
		public const int seActive = TSBSocketState.ssConnected;
	}
}
