/*
 * Runs a server that binds one socket, keeps one connection object per remote address and port,
 * and passes packets through two lock-guarded queues, one for incoming and one for outgoing
 * packets. ac() builds the certificate storage, the connection list, the socket and the queues,
 * then starts a socket reader and a dispatcher. k() takes these down again and also runs when
 * startup fails partway. Connection objects call the protected methods back to raise events on the
 * owner, but only when the owner is an sbx200bs. f()/g() return a queue with its lock held, so
 * each must be paired with v()/w() in a finally block.
 */
using System;
using System.Collections;

public class sbx200bt : sbx200kg
{
	/// <summary>
	/// Set only when the owner is an sbx200bs. When it is null, each event helper returns a fixed
	/// default instead of firing an event: accept is true, certificate validation is false, and the
	/// rest do nothing.
	/// </summary>
	private sbx200bs eventSink;
	private sbx200ab externalCrypto;
	private sbx200bn pinnedClient;
	/// <summary>
	/// Filled by the pinned connection in e(long) and cleared whenever the pin changes or the
	/// server is torn down.
	/// </summary>
	private sbx200u pinnedClientChain;
	private sbx200u serverCertificates;
	private sbx200af socketSettings;
	private sbx200m2 tlsSettings;
	private bool allowPlainData;
	private int clientAuth;
	private int datagramSize;
	private bool dualStack;
	/// <summary>
	/// errorOrigin (0 local, 1 remote) and errorSeverity (1 or 2, with 2 for fatal) are
	/// server-wide, so each new error overwrites the values left by the previous one.
	/// </summary>
	private int errorOrigin;
	private int errorSeverity;
	private String host;
	private int port;
	private int portRangeFrom;
	private int portRangeTo;
	private int retransmissionInterval;
	private bool splitLongData;
	private String websiteName;
	private String tlsExtensions;
	private int srtpMasterKeyLen;
	private int srtpMasterSaltLen;
	/// <summary>
	/// Sorted, case-insensitive list whose key is "address|port" and whose attached object is the
	/// sbx200m6 for that peer. It is created in ac() and stays null while the server is stopped.
	/// </summary>
	private SBStringList.TElStringList connections;
	private SBThreading.TElCriticalSection connectionsLock;
	/// <summary>
	/// Reset to 0 in ac() and pre-incremented in o(), so the first connection id is 1 and 0 is
	/// never handed out.
	/// </summary>
	private long lastConnectionId;
	private sbx200m3 dispatcher;
	/// <summary>
	/// Holds connections removed without ownership, for example after a TLS shutdown. They are
	/// freed only by u() during teardown.
	/// </summary>
	private SBLists.ArrayList closedConnections;
	private SBThreading.TElCriticalSection closedConnectionsLock;
	private sbx200m4 incomingPackets;
	private SBThreading.TElCriticalSection incomingPacketsLock;
	private sbx200m4 outgoingPackets;
	private SBThreading.TElCriticalSection outgoingPacketsLock;
	private SBSocket.TElSocket socket;
	private sbx200m5 socketReader;

	/// <summary>
	/// Returns the incoming queue with incomingPacketsLock still held. The caller must release it
	/// with v(), as n() and the packet-enqueue method do in their finally blocks.
	/// </summary>
	protected internal sbx200m4 f() {
		if (incomingPackets == null) {
			sbx200jo.b(1048579, "The server is not active");
		}
		incomingPacketsLock.Acquire();
		sbx200m4 queue = incomingPackets;
		return queue;
	}
	
	/// <summary>
	/// Outgoing counterpart of f(). The lock it takes is released by w().
	/// </summary>
	protected internal sbx200m4 g() {
		if (outgoingPackets == null) {
			sbx200jo.b(1048579, "The server is not active");
		}
		outgoingPacketsLock.Acquire();
		sbx200m4 queue = outgoingPackets;
		return queue;
	}
	
	/// <summary>
	/// Guard called by the public operations. The server counts as active exactly when a socket
	/// exists.
	/// </summary>
	protected internal void h() {
		if (socket == null) {
			sbx200jo.b(1048579, "The server is not active");
		}
	}
	
	/// <summary>
	/// Decides whether a datagram from a peer is admitted. A peer that already has a connection is
	/// accepted without asking; otherwise the accept event decides. The connections lock is
	/// released before the event fires, so a handler never runs while holding it. Returns false
	/// before the server is started.
	/// </summary>
	protected internal bool a(String remoteAddress, int remotePort) {
		sbx200bt self = this;
		String key;
		bool accepted = false;
		if (connections == null) {
			return accepted;
		}
		key = remoteAddress + "|" + sbx200jo.a(remotePort);
		connectionsLock.Acquire();
		try {
			accepted = connections.IndexOf(key) >= 0;
		} finally {
			connectionsLock.Release();
		}
		if (accepted) {
			return accepted;
		}
		accepted = self.b(remoteAddress, remotePort);
		return accepted;
	}
	
	/// <summary>
	/// Frees every live connection and empties the list. Each slot is nulled before its object is
	/// released, so the list never holds a freed object.
	/// </summary>
	protected internal void j() {
		if (connectionsLock == null) {
			return;
		}
		connectionsLock.Acquire();
		try {
			int index;
			sbx200m6 connection;
			// The loop pattern used throughout this class runs index from 0 to Count-1: last is
			// bumped to Count and the do-while stops when index reaches it. The outer if skips the
			// body when the list is empty.
			int last = connections.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					connection = connections.GetObject(index) as sbx200m6;
					connections.SetObject(index, null);
					Object item = connection;
					sbx200jo.a(ref item);
					connection = (sbx200m6)item;
					index++;
				}
				while (index != last);
			}
			connections.Clear();
		} finally {
			connectionsLock.Release();
		}
	}
	
	/// <summary>
	/// Tears the running server down. Teardown order: the pin is dropped, the dispatcher and reader
	/// are stopped with c() and freed, then the queues and their locks go, then the socket closes.
	/// Parked and live connections are freed next, and the list, its lock and the certificate
	/// storage go last. j() must run before connections is released because it walks that list.
	/// </summary>
	protected internal void k() {
		sbx200bt self = this;
		Object item = pinnedClient;
		sbx200jo.a(ref item);
		pinnedClient = (sbx200bn)item;
		pinnedClientChain.Clear();
		// The dispatcher and reader were built with a reference to this server, and the reader
		// also with the socket. They are stopped before anything they could reach is released.
		if (dispatcher != null) {
			dispatcher.c();
			item = dispatcher;
			sbx200jo.a(ref item);
			dispatcher = (sbx200m3)item;
		}
		if (socketReader != null) {
			socketReader.c();
			item = socketReader;
			sbx200jo.a(ref item);
			socketReader = (sbx200m5)item;
		}
		item = outgoingPackets;
		sbx200jo.a(ref item);
		outgoingPackets = (sbx200m4)item;
		item = outgoingPacketsLock;
		sbx200jo.a(ref item);
		outgoingPacketsLock = (SBThreading.TElCriticalSection)item;
		item = incomingPackets;
		sbx200jo.a(ref item);
		incomingPackets = (sbx200m4)item;
		item = incomingPacketsLock;
		sbx200jo.a(ref item);
		incomingPacketsLock = (SBThreading.TElCriticalSection)item;
		self.m();
		self.u();
		item = closedConnections;
		sbx200jo.a(ref item);
		closedConnections = (SBLists.ArrayList)item;
		item = closedConnectionsLock;
		sbx200jo.a(ref item);
		closedConnectionsLock = (SBThreading.TElCriticalSection)item;
		self.j();
		item = connections;
		sbx200jo.a(ref item);
		connections = (SBStringList.TElStringList)item;
		item = connectionsLock;
		sbx200jo.a(ref item);
		connectionsLock = (SBThreading.TElCriticalSection)item;
		item = bla;
		sbx200jo.a(ref item);
		bla = (SBCustomCertStorage.TElMemoryCertStorage)item;
	}
	
	/// <summary>
	/// Errors from Close are swallowed so teardown can continue. Clearing the field afterwards is
	/// what makes ae() report inactive.
	/// </summary>
	protected internal void m() {
		if (socket == null) {
			return;
		}
		try {
			socket.Close(true);
		} catch (Exception) {
		}
		Object item = socket;
		sbx200jo.a(ref item);
		socket = (SBSocket.TElSocket)item;
	}
	
	/// <summary>
	/// Removes the connection with the given id from the list. With takeOwnership set, it is
	/// returned and the caller must free it. Otherwise it is parked in closedConnections and null
	/// is returned. An unknown id also yields null.
	/// </summary>
	protected internal sbx200m6 a(long connectionId, bool takeOwnership) {
		// Locks are taken incoming-queue first, then connections, and released in reverse order in
		// the finally block. Any new code holding both should keep this order.
		incomingPacketsLock.Acquire();
		connectionsLock.Acquire();
		int index;
		sbx200m6 connection;
		try {
			connection = null;
			int last = connections.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					sbx200m6 candidate = connections.GetObject(index) as sbx200m6;
					if (candidate.ConnectionID == connectionId) {
						connection = candidate;
						connections.RemoveAt(index);
						break;
					}
					index++;
				}
				while (index != last);
			}
			if (connection != null) {
				// While both locks are still held, the removed peer's address and port are handed
				// to the incoming queue.
				incomingPackets.a(connection.RemoteAddress, connection.RemotePort);
				if (takeOwnership) {
					return connection;
				}
				closedConnectionsLock.Acquire();
				try {
					closedConnections.Add(connection);
					connection = null;
				} finally {
					closedConnectionsLock.Release();
				}
			}
		} finally {
			connectionsLock.Release();
			incomingPacketsLock.Release();
		}
		return connection;
	}
	
	/// <summary>
	/// Takes a packet from the incoming queue under its lock. The finally block releases the lock
	/// even if the queue call throws.
	/// </summary>
	protected internal sbx200m8 n() {
		sbx200bt self = this;
		sbx200m4 queue = self.f();
		try {
			return queue.f();
		} finally {
			self.v();
		}
	}
	
	/// <summary>
	/// Adds the packet to the outgoing queue under its lock. The caller's variable is then passed
	/// through sbx200jo.a, the helper used throughout this class to release fields, and reassigned
	/// from it.
	/// </summary>
	protected internal void a(ref sbx200m8 packet) {
		sbx200bt self = this;
		sbx200m4 queue = self.g();
		try {
			queue.b(packet);
		} finally {
			self.w();
		}
		Object item = packet;
		sbx200jo.a(ref item);
		packet = (sbx200m8)item;
	}
	
	/// <summary>
	/// The one-element bool array lets the accept handler change the answer by reference. The
	/// default of true is what the handler sees unless it changes it.
	/// </summary>
	protected internal bool b(String remoteAddress, int remotePort) {
		bool[] acceptHolder;
		bool accept = true;
		if (eventSink == null) {
			return accept;
		}
		acceptHolder = sbx200jo.b(accept);
		eventSink.FireAccept(remoteAddress, remotePort, acceptHolder);
		accept = sbx200jo.a(acceptHolder);
		return accept;
	}
	
	/// <summary>
	/// Starts from false, so a certificate is accepted only if a handler sets the holder to true,
	/// and never when there is no event sink.
	/// </summary>
	protected internal bool a(long connectionId) {
		bool[] acceptHolder;
		bool accept = false;
		if (eventSink == null) {
			return accept;
		}
		acceptHolder = sbx200jo.b(accept);
		eventSink.FireCertificateValidate(connectionId, acceptHolder);
		accept = sbx200jo.a(acceptHolder);
		return accept;
	}
	
	protected internal void a(long connectionId, byte[] data) {
		if (eventSink != null) {
			eventSink.FireData(connectionId, data);
		}
	}
	
	protected internal void a(long connectionId, int errorCode, String description) {
		if (eventSink != null) {
			eventSink.FireError(connectionId, errorCode, description);
		}
	}
	
	/// <summary>
	/// Maps the flags onto the shared fields before firing: fatal sets severity 2, otherwise 1;
	/// remote sets origin 1, otherwise 0. Handlers can read ErrorSeverity and ErrorOrigin while the
	/// event runs. The description passed is empty.
	/// </summary>
	protected internal void a(long connectionId, int errorCode, bool fatal, bool remote) {
		if (fatal) {
			errorSeverity = 2;
		} else {
			errorSeverity = 1;
		}
		if (remote) {
			errorOrigin = 1;
		} else {
			errorOrigin = 0;
		}
		if (eventSink != null) {
			eventSink.FireError(connectionId, errorCode, "");
		}
	}
	
	/// <summary>
	/// Lets a handler supply a pre-shared key and cipher suite for the given identity. The key
	/// bytes and suite number are turned into text holders the handler may rewrite, and the
	/// identity is decoded as UTF-8. With no sink, key and cipherSuite stay unchanged.
	/// </summary>
	protected internal void a(long connectionId, byte[] identity, ref byte[] key, ref int cipherSuite) {
		if (eventSink == null) {
			return;
		}
		byte[] keyBuffer = key;
		int offset = 0;
		byte[] keyCopy = key;
		int keyLength;
		// A null key is treated as length 0 rather than dereferenced.
		if (keyCopy != null) {
			keyLength = keyCopy.Length;
		} else {
			keyLength = 0;
		}
		String[] keyHolder = sbx200jo.p(sbx200jo.b(keyBuffer, offset, keyLength));
		String[] cipherSuiteHolder = sbx200jo.p(sbx200m9.a(cipherSuite));
		eventSink.FireTLSPSK(connectionId, SBStrUtils.__Global.UTF8ToStr(identity), keyHolder, cipherSuiteHolder);
		try {
			key = sbx200jo.e(sbx200jo.a(keyHolder));
			cipherSuite = sbx200m9.a(sbx200jo.a(cipherSuiteHolder));
		} catch (Exception) {
			key = SBUtils.__Global.EmptyArray();
			cipherSuite = 0;
		}
	}
	
	protected internal void a(long connectionId, String eventId, String eventParam) {
		if (eventSink != null) {
			// The connection id travels inside the parameter text as "id|param", because the
			// notification event itself carries no id.
			String param = sbx200jo.a(connectionId) + "|" + eventParam;
			eventSink.FireNotification(eventId, param);
		}
	}
	
	protected internal void b(long connectionId) {
		if (eventSink != null) {
			eventSink.FireTLSEstablished(connectionId);
		}
	}
	
	/// <summary>
	/// After the shutdown event, the connection is removed without ownership, so it waits in
	/// closedConnections until teardown frees it.
	/// </summary>
	protected internal void c(long connectionId) {
		sbx200bt self = this;
		if (eventSink != null) {
			eventSink.FireTLSShutdown(connectionId);
		}
		self.a(connectionId, false);
	}
	
	/// <summary>
	/// Called with raw received bytes. The bytes are wrapped in a packet with the sender's address
	/// and port and appended to the incoming queue under its lock.
	/// </summary>
	protected internal void a(String remoteAddress, int remotePort, byte[] buffer, int offset, int count) {
		sbx200bt self = this;
		sbx200m8 packet = new sbx200m8(remoteAddress, remotePort, buffer, offset, count);
		sbx200m4 queue = self.f();
		try {
			queue.a(packet);
		} finally {
			self.v();
		}
	}
	
	protected internal long o() {
		lastConnectionId++;
		long connectionId = lastConnectionId;
		return connectionId;
	}
	
	/// <summary>
	/// Returns the existing connection for the peer or creates and registers one. Both happen under
	/// the lock, so two calls for the same peer get the same object. Returns null while the server
	/// is stopped.
	/// </summary>
	protected internal sbx200m6 c(String remoteAddress, int remotePort) {
		int index;
		String key;
		sbx200m6 connection = null;
		if (connections == null) {
			return connection;
		}
		key = remoteAddress + "|" + sbx200jo.a(remotePort);
		connectionsLock.Acquire();
		try {
			index = connections.IndexOf(key);
			if (index >= 0) {
				connection = connections.GetObject(index) as sbx200m6;
			} else {
				connection = new sbx200m6(this, remoteAddress, remotePort);
				connections.AddObject(key, connection);
			}
		} finally {
			connectionsLock.Release();
		}
		return connection;
	}
	
	/// <summary>
	/// Looks up a connection by id with a linear search. It is called both by code that already
	/// holds connectionsLock (pinning, identity hints, NextPacket) and by code that does not. When
	/// no entry matches, it reports "Cannot find a connection" through sbx200jo.x.
	/// </summary>
	protected internal sbx200m6 d(long connectionId) {
		int index;
		sbx200m6 connection = null;
		connectionsLock.Acquire();
		try {
			int last = connections.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					connection = connections.GetObject(index) as sbx200m6;
					if (connection.ConnectionID == connectionId) {
						return connection;
					}
					index++;
				}
				while (index != last);
			}
		} finally {
			connectionsLock.Release();
		}
		sbx200jo.x("Cannot find a connection with the specified connectionID");
		return connection;
	}
	
	/// <summary>
	/// Reads the identity hint of the connection the pinned client came from. pinnedClient.e()
	/// supplies that connection's id, so e(long) must have pinned a client first.
	/// </summary>
	protected internal String p() {
		sbx200bt self = this;
		if (pinnedClient == null) {
			sbx200jo.b(1048579, "This operation requires a client entry to be pinned");
		}
		connectionsLock.Acquire();
		try {
			sbx200m6 connection = self.d(pinnedClient.e());
			return connection.PSKIdentityHint;
		} finally {
			connectionsLock.Release();
		}
	}
	
	/// <summary>
	/// True only when allowPlainData is set and TLSMode is 0 or 3. For example, with allowPlainData
	/// true, mode 3 gives true and mode 1 gives false.
	/// </summary>
	protected internal bool r() {
		bool plainDataAllowed = allowPlainData && (tlsSettings.TLSMode != 0 ? tlsSettings.TLSMode == 3 : true);
		return plainDataAllowed;
	}
	
	/// <summary>
	/// Creates and binds the listening socket from Host, Port, PortRangeFrom/To, DualStack and
	/// SocketSettings.UseIPv6.
	/// </summary>
	protected internal void s() {
		sbx200bt self = this;
		socket = new SBSocket.TElSocket();
		socket.SocketType = 1;
		socket.ListenBinding.DualStack = self.DualStack;
		socket.ListenBinding.LocalIntfAddress = self.Host;
		socket.ListenBinding.Port = self.Port;
		socket.ListenBinding.PortRangeFrom = self.PortRangeFrom;
		socket.ListenBinding.PortRangeTo = self.PortRangeTo;
		socket.UseIPv6 = socketSettings.UseIPv6;
		try {
			int result = socket.Bind(false);
			// A nonzero bind result is reported with the code formatted into the message, for
			// example "error code 5". This call is inside the try, so it also passes through the
			// catch below.
			if (result != 0) {
				sbx200jo.b("Socket binding failed with error code {0}", new Object[] { result });
			}
		} catch (Exception error) {
			Object item = socket;
			sbx200jo.a(ref item);
			socket = (SBSocket.TElSocket)item;
			if (error is sbx200n) {
				throw;
			}
			sbx200ki.a(error);
		}
	}
	
	/// <summary>
	/// Takes the next packet from the outgoing queue under its lock, releasing the lock in the
	/// finally block.
	/// </summary>
	protected internal sbx200m8 t() {
		sbx200bt self = this;
		sbx200m4 queue = self.g();
		try {
			return queue.g();
		} finally {
			self.w();
		}
	}
	
	/// <summary>
	/// Frees every connection parked by a(long, false) and empties the list. Returns at once if the
	/// server never started.
	/// </summary>
	protected internal void u() {
		if (closedConnectionsLock == null) {
			return;
		}
		closedConnectionsLock.Acquire();
		try {
			int index;
			sbx200m6 connection;
			int last = closedConnections.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					connection = closedConnections[index] as sbx200m6;
					closedConnections[index] = null;
					Object item = connection;
					sbx200jo.a(ref item);
					connection = (sbx200m6)item;
					index++;
				}
				while (index != last);
			}
			closedConnections.Clear();
		} finally {
			closedConnectionsLock.Release();
		}
	}
	
	/// <summary>
	/// Releases the lock taken by f(). It must be called exactly once for each f() call.
	/// </summary>
	protected internal void v() {
		if (incomingPackets == null) {
			sbx200jo.b(1048579, "The server is not active");
		}
		incomingPacketsLock.Release();
	}
	
	protected internal void w() {
		if (outgoingPackets == null) {
			sbx200jo.b(1048579, "The server is not active");
		}
		outgoingPacketsLock.Release();
	}
	
	/// <summary>
	/// Sets the identity hint on the pinned client's connection. Fails when nothing is pinned.
	/// </summary>
	protected internal void a(String identityHint) {
		sbx200bt self = this;
		if (pinnedClient == null) {
			sbx200jo.b(1048579, "This operation requires a client entry to be pinned");
		}
		connectionsLock.Acquire();
		try {
			sbx200m6 connection = self.d(pinnedClient.e());
			connection.PSKIdentityHint = identityHint;
		} finally {
			connectionsLock.Release();
		}
	}
	
	/// <summary>
	/// Queues data on one connection. The value is converted to bytes first. The plain name
	/// "NextPacket" targets the pinned client; otherwise the id is read between brackets.
	/// </summary>
	protected internal void a(String name, String value) {
		sbx200bt self = this;
		sbx200m6 connection;
		byte[] packetData = sbx200jo.e(value);
		long connectionId;
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NextPacket")) {
			if (pinnedClient == null) {
				sbx200jo.b(1048579, "This operation requires a client entry to be pinned");
			}
			connectionId = pinnedClient.e();
		} else {
			int openBracket = SBStrUtils.__Global.StringIndexOf(name, '[');
			int closeBracket = SBStrUtils.__Global.StringIndexOf(name, ']');
			// Reports an error when either bracket is missing or '[' comes after ']'.
			if (!((openBracket >= 0 ? closeBracket < 0 : true)) ? openBracket > closeBracket : true) {
				sbx200jo.b(1048577, "Cannot find a connection with the specified connectionID");
			}
			// For "NextPacket[12]", '[' is at 10 and ']' at 13, so the substring starts at 11 with
			// length 2 and gives "12". Text that does not parse falls back to -1, which matches no
			// connection because ids start at 1.
			String idText = SBStrUtils.__Global.StringSubstring(name, openBracket + 1, closeBracket - openBracket - 1);
			connectionId = sbx200jo.a(idText, -1L);
		}
		connectionsLock.Acquire();
		try {
			connection = self.d(connectionId);
			connection.b(packetData);
		} finally {
			connectionsLock.Release();
		}
	}
	
	/// <summary>
	/// Reads a configuration value by case-insensitive name and formats it as text. MaxDataSize
	/// always reads as 0. PreSharedIdentityHint needs a pinned client, and BoundPort and
	/// BoundAddress need an active server. Unknown names go to the base class.
	/// </summary>
	override protected string cb(String name)
	{
		sbx200bt self = this;
		String result;
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AllowPlainData")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(allowPlainData);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ClientAuth")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a((long)clientAuth);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DualStack")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(dualStack);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DatagramSize")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a((long)datagramSize);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxDataSize")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(0L);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SplitLongData")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(splitLongData);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetransmissionInterval")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a((long)retransmissionInterval);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PreSharedIdentityHint")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(self.p());
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BoundPort")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a((long)self.af());
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BoundAddress")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(self.ag());
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TLSExtensions")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a(tlsExtensions);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterKeyLen")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a((long)srtpMasterKeyLen);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterSaltLen")) {
			result = ((sbx200kg.li)sbx200bt.mm.a).a((long)srtpMasterSaltLen);
		} else {
			result = base.cb(name);
		}
		return result;
	}
	
	/// <summary>
	/// Writes a configuration value. Each parser is given the current field value along with the
	/// text. Names not matched here, including BoundPort, BoundAddress and MaxDataSize, go to the
	/// base class.
	/// </summary>
	override protected void cc(String name, String value)
	{
		sbx200bt self = this;
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "AllowPlainData")) {
			allowPlainData = ((sbx200kg.li)sbx200bt.mm.a).a(value, allowPlainData);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ClientAuth")) {
			clientAuth = ((sbx200kg.li)sbx200bt.mm.a).a(value, clientAuth);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DualStack")) {
			dualStack = ((sbx200kg.li)sbx200bt.mm.a).a(value, dualStack);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DatagramSize")) {
			datagramSize = ((sbx200kg.li)sbx200bt.mm.a).a(value, datagramSize);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PreSharedIdentityHint")) {
			self.a(sbx200bt.mm.a.b(value));
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RetransmissionInterval")) {
			retransmissionInterval = ((sbx200kg.li)sbx200bt.mm.a).a(value, retransmissionInterval);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SplitLongData")) {
			splitLongData = ((sbx200kg.li)sbx200bt.mm.a).a(value, splitLongData);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TLSExtensions")) {
			tlsExtensions = sbx200bt.mm.a.b(value);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterKeyLen")) {
			srtpMasterKeyLen = ((sbx200kg.li)sbx200bt.mm.a).a(value, srtpMasterKeyLen);
		} else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SrtpMasterSaltLen")) {
			srtpMasterSaltLen = ((sbx200kg.li)sbx200bt.mm.a).a(value, srtpMasterSaltLen);
		} else
		if (SBStrUtils.__Global.StringStartsWith(name, "NextPacket")) {
			self.a(name, sbx200bt.mm.a.b(value));
		} else {
			base.cc(name, value);
		}
	}
	
	protected internal int ClientAuth {
		get {
			return clientAuth;
		}
	}
	
	protected internal int DatagramSize {
		get {
			return datagramSize;
		}
	}
	
	protected internal int RetransmissionInterval {
		get {
			return retransmissionInterval;
		}
	}
	
	protected internal bool SplitLongData {
		get {
			return splitLongData;
		}
	}
	
	/// <summary>
	/// Sets the defaults: datagram size 1500, long data split on, SRTP key and salt lengths 16 and
	/// 14, and TLS Versions 4. The socket, queues, locks, reader and dispatcher stay null until
	/// ac() runs.
	/// </summary>
	public sbx200bt(object owner, object context) : base(owner, context) {
		if (owner is sbx200bs) {
			eventSink = (sbx200bs)owner;
		}
		allowPlainData = false;
		clientAuth = 0;
		datagramSize = 1500;
		dualStack = false;
		errorOrigin = 0;
		errorSeverity = 1;
		host = "";
		port = 0;
		portRangeFrom = 0;
		portRangeTo = 0;
		retransmissionInterval = 0;
		splitLongData = true;
		websiteName = "";
		tlsExtensions = "";
		srtpMasterKeyLen = 16;
		srtpMasterSaltLen = 14;
		externalCrypto = new sbx200ab();
		pinnedClient = null;
		pinnedClientChain = new sbx200u();
		serverCertificates = new sbx200u();
		socketSettings = new sbx200af();
		tlsSettings = new sbx200m2();
		tlsSettings.Versions = 4;
		lastConnectionId = 0;
		dispatcher = null;
		incomingPackets = null;
		incomingPacketsLock = null;
		outgoingPackets = null;
		outgoingPacketsLock = null;
		bla = null;
		socket = null;
		socketReader = null;
		sbx200k8.a().j();
	}
	
	/// <summary>
	/// Runs the full teardown, then releases the configuration objects created in the constructor,
	/// then hands over to base.cj().
	/// </summary>
	override public void cj()
	{
		sbx200bt self = this;
		self.k();
		Object item = tlsSettings;
		sbx200jo.a(ref item);
		tlsSettings = (sbx200m2)item;
		item = socketSettings;
		sbx200jo.a(ref item);
		socketSettings = (sbx200af)item;
		item = serverCertificates;
		sbx200jo.a(ref item);
		serverCertificates = (sbx200u)item;
		item = pinnedClient;
		sbx200jo.a(ref item);
		pinnedClient = (sbx200bn)item;
		item = pinnedClientChain;
		sbx200jo.a(ref item);
		pinnedClientChain = (sbx200u)item;
		item = externalCrypto;
		sbx200jo.a(ref item);
		externalCrypto = (sbx200ab)item;
		base.cj();
	}
	
	/// <summary>
	/// Both static methods forward the class-info singleton mm.a to sbx200t through the static b
	/// and a overloads below.
	/// </summary>
	public static new void e()
	{
		b((sbx200t.lj)sbx200bt.mm.a);
	}
	
	public static new void c()
	{
		a((sbx200t.lj)sbx200bt.mm.a);
	}
	
	/// <summary>
	/// Closes one connection. The connection is taken out of the list with ownership, asked to
	/// close gracefully or not, then freed. Returns false when the id is unknown.
	/// </summary>
	public bool b(long connectionId, bool graceful) {
		sbx200bt self = this;
		sbx200m6 connection;
		bool found = false;
		connection = null;
		self.h();
		connection = self.a(connectionId, true);
		found = !(connection == null);
		if (found) {
			connection.a(graceful);
			Object item = connection;
			sbx200jo.a(ref item);
			connection = (sbx200m6)item;
		}
		return found;
	}
	
	public String ab() {
		sbx200bt self = this;
		self.h();
		int index;
		sbx200m6 connection;
		String result = sbx200jo.i();
		connectionsLock.Acquire();
		try {
			int last = connections.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					connection = connections.GetObject(index) as sbx200m6;
					result = result + sbx200jo.a(connection.ConnectionID) + "|" + connection.RemoteAddress + "|" + sbx200jo.a(connection.RemotePort) + "\r\n";
					index++;
				}
				while (index != last);
			}
		} finally {
			connectionsLock.Release();
		}
		return result;
	}
	
	/// <summary>
	/// Pins a connection's client. The old pin is released and the chain cleared first, then the
	/// connection returns the new client and fills pinnedClientChain.
	/// </summary>
	public void e(long connectionId) {
		sbx200bt self = this;
		self.h();
		sbx200m6 connection;
		Object item = pinnedClient;
		sbx200jo.a(ref item);
		pinnedClient = (sbx200bn)item;
		pinnedClientChain.Clear();
		connectionsLock.Acquire();
		try {
			connection = self.d(connectionId);
			pinnedClient = connection.a(pinnedClientChain);
		} finally {
			connectionsLock.Release();
		}
	}
	
	/// <summary>
	/// When r() is true, a negative id means plain data: -5 sends through d(data) on connection 5.
	/// Otherwise c(data) is used with the id as given, so a negative id matches nothing.
	/// </summary>
	public void b(long connectionId, byte[] data) {
		sbx200bt self = this;
		self.h();
		sbx200m6 connection;
		long actualId;
		if (!self.r() ? false : connectionId < 0) {
			actualId = -connectionId;
		} else {
			actualId = connectionId;
		}
		connection = self.d(actualId);
		if (!self.r() ? false : connectionId < 0) {
			connection.d(data);
		} else {
			connection.c(data);
		}
	}
	
	public bool f(long connectionId) {
		sbx200bt self = this;
		self.h();
		sbx200m6 connection = self.d(connectionId);
		bool result = connection.f();
		return result;
	}
	
	/// <summary>
	/// Same routing as the byte overload, after converting the text with BytesOfString.
	/// </summary>
	public void a(long connectionId, String text) {
		sbx200bt self = this;
		self.h();
		byte[] data = SBUtils.__Global.BytesOfString(text);
		sbx200m6 connection;
		long actualId;
		if (!self.r() ? false : connectionId < 0) {
			actualId = -connectionId;
		} else {
			actualId = connectionId;
		}
		connection = self.d(actualId);
		if (!self.r() ? false : connectionId < 0) {
			connection.d(data);
		} else {
			connection.c(data);
		}
	}
	
	/// <summary>
	/// Starts the server and reports an error if a socket already exists. The certificate storage
	/// is built from serverCertificates. The list is set to sorted and case-insensitive so key
	/// lookups by IndexOf work. The socket is bound before the reader that wraps it is created.
	/// </summary>
	public void ac() {
		sbx200bt self = this;
		if (socket != null) {
			sbx200jo.b(1048579, "The server is already in active state");
		}
		lastConnectionId = 0;
		errorOrigin = 0;
		errorSeverity = 1;
		try {
			bla = new SBCustomCertStorage.TElMemoryCertStorage();
			sbx200kk.a(serverCertificates, (SBCustomCertStorage.TElCustomCertStorage)bla, true);
			connectionsLock = new SBThreading.TElCriticalSection();
			connections = new SBStringList.TElStringList();
			connections.CaseSensitive = false;
			connections.Sorted = true;
			closedConnectionsLock = new SBThreading.TElCriticalSection();
			closedConnections = new SBLists.ArrayList();
			self.s();
			incomingPacketsLock = new SBThreading.TElCriticalSection();
			incomingPackets = new sbx200m4();
			outgoingPacketsLock = new SBThreading.TElCriticalSection();
			outgoingPackets = new sbx200m4();
			socketReader = new sbx200m5(this, socket);
			socketReader.b();
			dispatcher = new sbx200m3(this);
			dispatcher.b();
		} catch (Exception) {
			self.k();
			throw;
		}
	}
	
	/// <summary>
	/// Stops the server. An error is reported when the server is not active.
	/// </summary>
	public void ad() {
		sbx200bt self = this;
		self.h();
		self.k();
	}
	
	public bool ae() {
		bool active = !(socket == null);
		return active;
	}
	
	public int af() {
		sbx200bt self = this;
		self.h();
		int boundPort = socket.BoundPort;
		return boundPort;
	}
	
	public String ag() {
		sbx200bt self = this;
		self.h();
		String boundAddress = socket.BoundAddress;
		return boundAddress;
	}
	
	public int ah() {
		int result = errorOrigin;
		return result;
	}
	
	public int ai() {
		int result = errorSeverity;
		return result;
	}
	
	public sbx200ab aj() {
		sbx200ab result = externalCrypto;
		return result;
	}
	
	public String al() {
		String result = host;
		return result;
	}
	
	public sbx200bn am() {
		sbx200bn result = pinnedClient;
		return result;
	}
	
	public sbx200u ao() {
		sbx200u result = pinnedClientChain;
		return result;
	}
	
	public int @as() {
		int result = port;
		return result;
	}
	
	public int at() {
		int result = portRangeFrom;
		return result;
	}
	
	public int au() {
		int result = portRangeTo;
		return result;
	}
	
	public sbx200u av() {
		sbx200u result = serverCertificates;
		return result;
	}
	
	public sbx200af aw() {
		sbx200af result = socketSettings;
		return result;
	}
	
	public sbx200ag ax() {
		sbx200ag result = tlsSettings;
		return result;
	}
	
	public String ay() {
		String result = websiteName;
		return result;
	}
	
	public void a(int value) {
		errorOrigin = value;
	}
	
	public void b(int value) {
		errorSeverity = value;
	}
	
	public void b(String value) {
		host = value;
	}
	
	/// <summary>
	/// Accepts 0 through 65535. For example, -1 and 65536 both report "Invalid port" with code
	/// 1048580.
	/// </summary>
	public void c(int value) {
		if (value >= 0 ? value > 65535 : true) {
			sbx200jo.b(1048580, "Invalid port");
		}
		port = value;
	}
	
	public void d(int value) {
		if (value >= 0 ? value > 65535 : true) {
			sbx200jo.b(1048580, "Invalid port");
		}
		portRangeFrom = value;
	}
	
	public void e(int value) {
		if (value >= 0 ? value > 65535 : true) {
			sbx200jo.b(1048580, "Invalid port");
		}
		portRangeTo = value;
	}
	
	/// <summary>
	/// Assigning the current list is a no-op, and null releases it. Any other list is passed to
	/// serverCertificates.c instead of replacing the field, creating the field's list first if
	/// needed.
	/// </summary>
	public void a(sbx200u value) {
		if ((Object)value == (Object)serverCertificates) {
			return;
		}
		if (value == null) {
			Object item = serverCertificates;
			sbx200jo.a(ref item);
			serverCertificates = (sbx200u)item;
		} else {
			if (serverCertificates == null) {
				serverCertificates = new sbx200u();
			}
			serverCertificates.c((sbx200jp)value);
		}
	}
	
	public void c(String value) {
		websiteName = value;
	}
	
	public bool Active {
		get {
			sbx200bt self = this;
			return self.ae();
		}
	}
	
	public int BoundPort {
		get {
			sbx200bt self = this;
			return self.af();
		}
	}
	
	public bool DualStack {
		get {
			return dualStack;
		}
	}
	
	public int ErrorOrigin {
		get {
			sbx200bt self = this;
			return self.ah();
		}
		set {
			sbx200bt self = this;
			self.a(value);
		}
	}
	
	public int ErrorSeverity {
		get {
			sbx200bt self = this;
			return self.ai();
		}
		set {
			sbx200bt self = this;
			self.b(value);
		}
	}
	
	public sbx200ab ExternalCrypto {
		get {
			sbx200bt self = this;
			return self.aj();
		}
	}
	
	public String Host {
		get {
			sbx200bt self = this;
			return self.al();
		}
		set {
			sbx200bt self = this;
			self.b(value);
		}
	}
	
	public sbx200bn PinnedClient {
		get {
			sbx200bt self = this;
			return self.am();
		}
	}
	
	public sbx200u PinnedClientChain {
		get {
			sbx200bt self = this;
			return self.ao();
		}
	}
	
	public int Port {
		get {
			sbx200bt self = this;
			return self.@as();
		}
		set {
			sbx200bt self = this;
			self.c(value);
		}
	}
	
	public int PortRangeFrom {
		get {
			sbx200bt self = this;
			return self.at();
		}
		set {
			sbx200bt self = this;
			self.d(value);
		}
	}
	
	public int PortRangeTo {
		get {
			sbx200bt self = this;
			return self.au();
		}
		set {
			sbx200bt self = this;
			self.e(value);
		}
	}
	
	public sbx200u ServerCertificates {
		get {
			sbx200bt self = this;
			return self.av();
		}
		set {
			sbx200bt self = this;
			self.a(value);
		}
	}
	
	public sbx200af SocketSettings {
		get {
			sbx200bt self = this;
			return self.aw();
		}
	}
	
	public sbx200ag TLSSettings {
		get {
			sbx200bt self = this;
			return self.ax();
		}
	}
	
	public String WebsiteName {
		get {
			sbx200bt self = this;
			return self.ay();
		}
		set {
			sbx200bt self = this;
			self.c(value);
		}
	}
	
	public String TLSExtensions {
		get {
			return tlsExtensions;
		}
	}
	
	public int SrtpMasterKeyLen {
		get {
			return srtpMasterKeyLen;
		}
	}
	
	public int SrtpMasterSaltLen {
		get {
			return srtpMasterSaltLen;
		}
	}
	
	/// <summary>
	/// Memory certificate storage filled from ServerCertificates in ac(). It is released last in
	/// k().
	/// </summary>
	protected internal SBCustomCertStorage.TElMemoryCertStorage bla;
	
	override public sbx200t.lj cd()
	{
		return sbx200bt.mm.a;
	}
	
	new public static void b(sbx200t.lj classInfo)
	{
		sbx200t.b(classInfo);
	}
	
	new public static void a(sbx200t.lj classInfo)
	{
		sbx200t.a(classInfo);
	}
	
	/// <summary>
	/// Class-info singleton: ce gives the type and cf builds a new instance for an owner and
	/// context. cg and ch forward to the static b and a methods. The static constructor creates the
	/// single instance, and the protected constructor prevents others.
	/// </summary>
	public class mm : sbx200kg.li
	{
		public static readonly sbx200bt.mm a;
		
		protected mm()
		{
		}
		
		static mm()
		{
			a = new sbx200bt.mm();
		}
		
		override public Type ce()
		{
			return typeof(sbx200bt);
		}
		
		override public Object cf(Object owner, Object context)
		{
			return new sbx200bt(owner, context);
		}
		
		override public void cg()
		{
			sbx200bt.b((sbx200t.lj)this);
		}
		
		override public void ch()
		{
			sbx200bt.a((sbx200t.lj)this);
		}
	}
}
