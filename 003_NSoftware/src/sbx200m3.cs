using System;

/// <summary>
/// Dispatcher thread of the DTLS server core (sbx200bt): takes the incoming datagrams off the owner's queue in the
/// order they came and hands each to its connection: a peer with no connection yet is asked for through the Accept
/// event (sbx200bt.a(address, port)); refused, its datagram is dropped; accepted, its connection is made
/// (sbx200bt.c(address, port)) and fed the datagram (sbx200m6.b). A failure to make the connection is reported
/// through the Error event with connection ID 0 (no connection). After each datagram the connections closed
/// meanwhile are freed (sbx200bt.u()). With the queue empty the thread waits on the queue's wake-up signal.
/// b() starts it, c() stops it and waits until it has ended.
/// </summary>
public class sbx200m3 : SBThreading.TElThread {
	// Longest wait for the wake-up signal before Terminated is looked at again.
	private const int WaitMilliseconds = 50;

	private sbx200bt FOwner;
	private System.Threading.WaitHandle FSignal;
	private volatile int FThreadId;

	public sbx200m3(sbx200bt owner) : base(true) {
		FOwner = owner;
		FThreadId = 0;
		FreeOnTerminate = false;
		// The incoming queue lives as long as the server is active (ac() makes it before this thread, k() stops this
		// thread before freeing it).
		sbx200m4 queue = FOwner.f();
		try {
			FSignal = queue.e;
		} finally {
			FOwner.v();
		}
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
		while (!Terminated) {
			sbx200m8 packet = FOwner.n();
			if (packet == null) {
				try {
					FSignal.WaitOne(WaitMilliseconds);
				} catch (ObjectDisposedException) {
					break;
				}
				continue;
			}
			try {
				this.Dispatch(packet);
			} finally {
				object obj = packet;
				sbx200jo.a(ref obj);
			}
			FOwner.u();
		}
	}

	private void Dispatch(sbx200m8 packet) {
		if (!FOwner.a(packet.Addr, packet.Port)) {
			return;
		}
		sbx200m6 connection;
		try {
			connection = FOwner.c(packet.Addr, packet.Port);
		} catch (SBBaseClasses.ESecureBlackboxError sbError) {
			FOwner.a(0L, sbError.ErrorCode, sbError.Message);
			return;
		} catch (Exception error) {
			FOwner.a(0L, sbx200n.b(error), sbx200n.a(error));
			return;
		}
		if (connection != null) {
			connection.b(packet.Data);
		}
	}
}
