using System;

/// <summary>
/// Datagram queue of the DTLS server core (sbx200bt keeps one for incoming and one for outgoing datagrams): the
/// sbx200m8 datagrams linked through their Next/Prev in arrival order. The queue takes no lock itself: its owner
/// guards each queue with its own critical section (sbx200bt.f()/v(), g()/w()). <see cref="e"/> is the wake-up
/// signal: set while the queue holds a datagram, cleared when it runs empty, so a thread waiting for work waits on
/// it outside the lock.
/// </summary>
public class sbx200m4 : sbx200s {
	private sbx200m8 FFirst;
	private sbx200m8 FLast;
	private int FCount;
	private System.Threading.ManualResetEvent FSignal;

	public sbx200m4() {
		FFirst = null;
		FLast = null;
		FCount = 0;
		FSignal = new System.Threading.ManualResetEvent(false);
	}

	/// <summary>Frees every queued datagram and the signal.</summary>
	public override void cj() {
		this.c();
		if (FSignal != null) {
			FSignal.Set();
			FSignal.Dispose();
			FSignal = null;
		}
		base.cj();
	}

	/// <summary>Appends the datagram at the end; the queue owns it from now on.</summary>
	public void a(sbx200m8 packet) {
		if (packet == null) {
			return;
		}
		packet.a(FLast);
		if (FFirst == null) {
			FFirst = packet;
		}
		FLast = packet;
		FCount++;
		FSignal.Set();
	}

	/// <summary>
	/// Puts a copy of the datagram back at the front, so it leaves before every datagram queued after it; the caller
	/// keeps (and frees) its own object.
	/// </summary>
	public void b(sbx200m8 packet) {
		if (packet == null) {
			return;
		}
		byte[] data = packet.Data;
		sbx200m8 copy = new sbx200m8(packet.Addr, packet.Port, data, 0, (data is object ? data.Length : 0));
		// sbx200m8.a(prev) only links a datagram after another one (and first unlinks it, which cuts its neighbours
		// apart), so the queued datagrams are unlinked and linked again behind the copy, in their order.
		System.Collections.Generic.List<sbx200m8> queued = new System.Collections.Generic.List<sbx200m8>(FCount);
		for (sbx200m8 item = FFirst; item != null; item = item.Next) {
			queued.Add(item);
		}
		foreach (sbx200m8 item in queued) {
			item.c();
		}
		sbx200m8 prev = copy;
		foreach (sbx200m8 item in queued) {
			item.a(prev);
			prev = item;
		}
		FLast = prev;
		FFirst = copy;
		FCount++;
		FSignal.Set();
	}

	/// <summary>
	/// Drops (and frees) every queued datagram of the peer at that address and port. Addresses compare without regard
	/// to case, as the owner's connection keys do.
	/// </summary>
	public void a(string remoteAddress, int remotePort) {
		sbx200m8 packet = FFirst;
		while (packet != null) {
			sbx200m8 next = packet.Next;
			if ((packet.Port == remotePort) && SBStrUtils.__Global.StringEqualsIgnoreCase(packet.Addr, remoteAddress)) {
				this.Unlink(packet);
				object obj = packet;
				sbx200jo.a(ref obj);
			}
			packet = next;
		}
	}

	/// <summary>Frees every queued datagram.</summary>
	public void c() {
		sbx200m8 packet = FFirst;
		FFirst = null;
		FLast = null;
		FCount = 0;
		while (packet != null) {
			sbx200m8 next = packet.Next;
			packet.c();
			object obj = packet;
			sbx200jo.a(ref obj);
			packet = next;
		}
		if (FSignal != null) {
			FSignal.Reset();
		}
	}

	/// <summary>Takes the oldest datagram off the queue (the caller owns it); null when the queue is empty.</summary>
	public sbx200m8 f() {
		sbx200m8 packet = FFirst;
		if (packet != null) {
			this.Unlink(packet);
		}
		return packet;
	}

	/// <summary>
	/// Takes every queued datagram off at once: returns the oldest, the others linked behind it through Next in their
	/// order (the caller owns them all); null when the queue is empty. The queue is left empty.
	/// </summary>
	public sbx200m8 g() {
		sbx200m8 packet = FFirst;
		FFirst = null;
		FLast = null;
		FCount = 0;
		FSignal.Reset();
		return packet;
	}

	/// <summary>Unlinks one datagram of this queue, keeping first/last, count and the signal right.</summary>
	private void Unlink(sbx200m8 packet) {
		if (FFirst == packet) {
			FFirst = packet.Next;
		}
		if (FLast == packet) {
			FLast = packet.Prev;
		}
		packet.c();
		FCount--;
		if (FFirst == null) {
			FSignal.Reset();
		}
	}

	public int Count {
		get { return FCount; }
	}

	/// <summary>The wake-up signal: set while a datagram is queued.</summary>
	public System.Threading.WaitHandle e {
		get { return FSignal; }
	}
}
