using System;

/// <summary>
/// Socket thread of the DTLS server core (sbx200bt): the one thread that touches the server's UDP socket. Each round
/// it sends every datagram of the outgoing queue (in queue order, to each datagram's own address and port), then
/// waits a short while for the socket to become readable and hands each datagram it reads to the incoming queue
/// (sbx200bt.a(address, port, buffer, offset, count)). b() starts it, c() stops it and waits until it has ended.
/// </summary>
public class sbx200m5 : SBThreading.TElThread {
	// How long (microseconds) one round waits for a readable socket: bounds how late an outgoing datagram leaves and
	// how late c() is noticed.
	private const int PollMicroseconds = 10000;
	// Room for the largest UDP payload, so no datagram is cut.
	private const int ReceiveBufferSize = 65536;

	private sbx200bt FOwner;
	private SBSocket.TElSocket FSocket;
	private volatile int FThreadId;

	public sbx200m5(sbx200bt owner, SBSocket.TElSocket socket) : base(true) {
		FOwner = owner;
		FSocket = socket;
		FThreadId = 0;
		FreeOnTerminate = false;
	}

	/// <summary>Starts the thread.</summary>
	public void b() {
		Resume();
	}

	/// <summary>
	/// Asks the thread to end and waits until it has (not when called on the thread itself, e.g. from an event
	/// handler, where waiting would never end).
	/// </summary>
	public void c() {
		Terminate();
		if (System.Threading.Thread.CurrentThread.ManagedThreadId == FThreadId) {
			return;
		}
		try {
			WaitFor();
		} catch (Exception) {
			// the thread's own failure has nothing more to tell the one stopping it
		} 
	}

	protected override void Execute() {
		FThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
		byte[] buffer = new byte[ReceiveBufferSize];
		while (!Terminated) {
			this.SendQueued();
			if (Terminated) {
				break;
			}
			System.Net.Sockets.Socket native = FSocket.NativeSocket;
			if (native == null) {
				break;
			}
			bool readable;
			try {
				readable = native.Poll(PollMicroseconds, System.Net.Sockets.SelectMode.SelectRead);
			} catch (ObjectDisposedException) {
				break;
			} catch (System.Net.Sockets.SocketException) {
				break;
			}
			if (!readable || Terminated) {
				continue;
			}
			int received = 0;
			string address = "";
			ushort port = 0;
			int result = FSocket.ReceiveFrom(ref buffer, buffer.Length, ref received, ref address, ref port);
			// A failed read (e.g. the ICMP "port unreachable" some systems report on a UDP socket) loses that
			// datagram only; the socket itself stays usable.
			if ((result == 0) && (received > 0)) {
				FOwner.a(address, (int)port, buffer, 0, received);
			}
		}
	}

	/// <summary>
	/// Sends the whole outgoing queue, oldest first. A datagram the socket refuses is dropped (a datagram link gives
	/// no delivery promise; the DTLS layer retransmits what it needs).
	/// </summary>
	private void SendQueued() {
		sbx200m8 packet = FOwner.t();
		while (packet != null) {
			sbx200m8 next = packet.Next;
			byte[] data = packet.Data;
			int length = (data is object ? data.Length : 0);
			int sent = 0;
			try {
				FSocket.SendTo(data, 0, length, ref sent, packet.Addr, (ushort)packet.Port, 0);
			} catch (Exception) {
				// an address the socket cannot reach (e.g. of the other IP family): that datagram is lost
			}
			object obj = packet;
			sbx200jo.a(ref obj);
			packet = next;
		}
	}
}
