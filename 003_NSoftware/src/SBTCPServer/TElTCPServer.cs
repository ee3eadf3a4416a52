/*
 * An abstract TCP server that listens on a background thread and gives each accepted socket its
 * own session thread, made by the subclass through CreateSessionThread. HandleNewConnection checks
 * the socket with OnAccept and applies the socket settings. It then creates and sets up the
 * thread, registers it and resumes it. A thread that ends reports through OnSessionTerminate to
 * HandleTerminateConnection, which unregisters it. The list of threads and the map keyed by the
 * decimal thread ID are always read under FConnectionsAccess as readers and changed under it as a
 * writer. Setting Active to false stops the listener and then waits until every session has
 * removed itself.
 */
using System;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBLists;
using SBDictionary;
using SBSharedResource;
using SBSocket;
using SBUtils;
using SBTypes;
using SBStringList;

namespace SBTCPServer
{
	using Exception=System.Exception;
	
	 public abstract class TElTCPServer : TSBDisposableBase
	 {
		protected internal TElTCPListeningThread FListeningThread;
		
		/// <summary>
		/// Keeps the session threads in the order they were added; it and FConnectionsMap must hold
		/// the same threads, so both are always changed together under the write lock.
		/// </summary>
		protected internal ArrayList FConnections;
		
		/// <summary>
		/// Maps the decimal string of each thread ID to its thread, so the ID 7 is stored under
		/// "7".
		/// </summary>
		protected internal TElDictionary FConnectionsMap;
		
		protected internal TElSharedResource FConnectionsAccess;
		
		/// <summary>
		/// Grows by one for each accepted connection, so IDs start at 1; a connection refused by
		/// OnAccept does not use one up.
		/// </summary>
		protected internal long FCurrentThreadId;

		protected internal string FHost;
		
		protected internal int FPort;

		protected internal int FPortRangeFrom;
		
		protected internal int FPortRangeTo;

		protected internal TElSocketSettings FSocketSettings;
		
		protected internal int FSessionTimeout;
		
		protected internal int FHandshakeTimeout;
		
		protected internal int FSocketTimeout;
		
		protected internal bool FUseIPv6;
		
		protected internal int FIncomingSpeedLimit;
		
		protected internal int FOutgoingSpeedLimit;
		
		protected internal int FSleepLen;

		protected internal TSBSendEvent FOnSend;
		
		protected internal TSBReceiveEvent FOnReceive;
		
		protected internal TSBOpenConnectionEvent FOnOpenConnection;
		
		protected internal TSBCloseConnectionEvent FOnCloseConnection;

		protected internal TSBTCPServerAcceptEvent FOnAccept;
		
		protected internal TSBTCPServerConnectEvent FOnConnect;
		
		protected internal TSBTCPServerDisconnectEvent FOnDisconnect;
		
		protected internal TSBTCPServerInternalExceptionEvent FOnException;

		protected internal abstract TElTCPServerClientThread CreateSessionThread();
		
		/// <summary>
		/// Asks every session to stop while holding the read lock, then releases it so threads can
		/// take the write lock in HandleTerminateConnection to remove themselves.
		/// </summary>
		protected internal void  TerminateConnectionThreads()
		{
            int iOuter;
			
			FConnectionsAccess.WaitToRead();
            try
            {
                for (iOuter = 0; iOuter < (FConnections.Count - 1) + 1; iOuter++)
                {
                    object thread = FConnections[iOuter];
                    if (thread is SBThreading.TElThread)
                        ((SBThreading.TElThread) thread).Terminate();
                }
            }
            finally
            {
                FConnectionsAccess.Done();
            }
			
			// Polls the count once per millisecond and returns only when the list is empty, so it
			// relies on every session reporting its end.
			while (true)
			{
				FConnectionsAccess.WaitToRead();
				int Count;
                try
                {
                    Count = FConnections.Count;
                }
                finally
                {
                    FConnectionsAccess.Done();
                }
				if (Count > 0)
					System.Threading.Thread.Sleep(1);
				
				if (Count == 0)
					break;
			}
		}
		
		protected internal void  HandleNewConnection(TElSocket NewSocket, ref bool Reject)
		{
			Reject = false;

			// The handler starts with accept set to true, so leaving it unchanged lets the
			// connection through.
			if (FOnAccept != null)
			{
				bool accept;
				
				accept = true;
				FOnAccept(this, NewSocket, ref accept);
				if (!accept)
				{
					Reject = true;
					return ;
				}
			}
			
			FCurrentThreadId ++;
			// Settings, speed limits, timeouts and SleepLen are copied when the connection is
			// accepted, so later changes reach only newer connections.
			NewSocket.ApplySettings(FSocketSettings);
			NewSocket.IncomingSpeedLimit = FIncomingSpeedLimit;
			NewSocket.OutgoingSpeedLimit = FOutgoingSpeedLimit;
			TElTCPServerClientThread Thread = CreateSessionThread();
			Thread.Owner = this;
			Thread.Socket = NewSocket;
			// Marks the socket as owned by the thread, which is then responsible for disposing it.
			Thread.FDisposeSocket = true;
			Thread.SessionTimeout = SessionTimeout;
			Thread.HandshakeTimeout = HandshakeTimeout;
			Thread.ThreadId = FCurrentThreadId;
			Thread.SleepLen = FSleepLen;

			Thread.OnSessionTerminate += new TNotifyEvent(HandleTerminateConnection);
			
			// If Setup throws, the error goes to OnException and the thread is never registered or
			// resumed; the ID it took is not reused, and Reject stays false.
			try
            {
                Thread.Setup();
            }
            catch (Exception E)
            {
                HandleException(E);
                return ;
            }
			
			FConnectionsAccess.WaitToWrite();
			
            try
            {
                FConnections.Add(Thread);
                FConnectionsMap.Add(SBStrUtils.__Global.IntToStr(FCurrentThreadId), (object)Thread);
            }
            finally
            {
                FConnectionsAccess.Done();
            }
			
			// OnConnect fires before Resume, so its handler runs before the session thread starts
			// working.
			if (FOnConnect != null)
				FOnConnect(this, FCurrentThreadId, NewSocket);
			
			Thread.Resume();
		}
		
		protected internal void  HandleTerminateConnection(object Sender)
		{
			long ThreadId;
			// OnDisconnect is raised before the thread is removed, so the handler can still find
			// it through the server.
			if (FOnDisconnect != null)
				FOnDisconnect(Sender);
			
			FConnectionsAccess.WaitToWrite();
			
            try
            {
                FConnections.Remove(Sender);
                ThreadId = ((TElTCPServerClientThread) Sender).ThreadId;
                FConnectionsMap.Remove(SBStrUtils.__Global.IntToStr(ThreadId));
            }
            finally
            {
                FConnectionsAccess.Done();
            }
        }
		
		protected internal void  HandleException(Exception Ex)
		{
			if (FOnException != null)
				FOnException(this, Ex);
		}
		
		/// <summary>
		/// The caller must already hold FConnectionsAccess, as GetClientThreadByID does; an unknown
		/// ID returns null.
		/// </summary>
		protected internal TElTCPServerClientThread GetClientThreadByIDNoLock(int ID)
		{
            object obj = null;
			
			if ((FConnectionsMap.TryGetValue(SBStrUtils.__Global.IntToStr(ID), ref obj)))
			    return obj as TElTCPServerClientThread;
			else
			    return null;
		}
		
		protected internal bool GetActive()
		{
			return FListeningThread != null;
		}
		
		/// <summary>
		/// Calls that do not change the state do nothing; activating creates the listener with
		/// true, sets its Owner and then resumes it.
		/// </summary>
		protected internal virtual void  SetActive(bool Value)
		{
			if ((Value) && (!Active))
			{
				FListeningThread = new TElTCPListeningThread(true);
				FListeningThread.Owner = this;
				FListeningThread.Resume();
			}
			else if ((!Value) && (Active))
			{
				// The listener is stopped and freed before the sessions are stopped, so no new
				// connection can be added while they are being ended.
				FListeningThread.Terminate();
				FListeningThread.WaitFor();
				object __tempobj = FListeningThread;SBUtils.__Global.FreeAndNil(ref __tempobj);FListeningThread = (TElTCPListeningThread)__tempobj;
				TerminateConnectionThreads();
			}
		}
		
		protected internal int GetThreadCount()
		{
			FConnectionsAccess.WaitToRead();
			
            try
            {
                return FConnections.Count;
            }
            finally
            {
                FConnectionsAccess.Done();
            }
        }
		
		/// <summary>
		/// The lock covers only the lookup, so the returned thread can end and leave the list right
		/// after it is returned.
		/// </summary>
		protected internal TElTCPServerClientThread GetClientThread(int Index)
		{
			FConnectionsAccess.WaitToRead();
			
            try
            {
                return FConnections[Index] as TElTCPServerClientThread;
            }
            finally
            {
                FConnectionsAccess.Done();
            }
        }
		
		/// <summary>
		/// Gives 0 while inactive, and BoundAddress likewise gives an empty string.
		/// </summary>
		protected internal int GetBoundPort()
		{
			int Result;
			Result = 0;
			if (FListeningThread != null)
				Result = FListeningThread.BoundPort;
			
			return Result;
		}
		
		protected internal string GetBoundAddress()
		{
			string Result;
			Result = "";
			if (FListeningThread != null)
				Result = FListeningThread.BoundAddress;
			
			return Result;
		}
		
		public TElTCPServer()
		{
			FHost = "0.0.0.0";
			FPort = 80;
			FSessionTimeout = 360000;
			FHandshakeTimeout = 30000;
			FCurrentThreadId = 0;
			FSocketTimeout = 60000;
			FSleepLen = 0;
			FUseIPv6 = false;
			FConnections = new ArrayList();
			FConnectionsMap = new SBDictionary.TElDictionary();
			FConnectionsAccess = new TElSharedResource();
			FSocketSettings = new TElSocketSettings(null);
		}
		
		/// <summary>
		/// Stops the server if it is running, waits for the sessions, and then frees the
		/// collections; the lock is freed last because waiting for the sessions still uses it.
		/// </summary>
		public  override void  Destroy()
		{
			if (Active)
				Active = false;
			
			TerminateConnectionThreads();
            object __tempobj = FConnections;
            SBUtils.__Global.FreeAndNil(ref __tempobj);
            FConnections = (ArrayList)__tempobj;
            __tempobj = FConnectionsMap;
            SBUtils.__Global.FreeAndNil(ref __tempobj);
            FConnectionsMap = (SBDictionary.TElDictionary)__tempobj;
            SBUtils.__Global.ReleaseString(ref FHost);
            __tempobj = FSocketSettings;
            SBUtils.__Global.FreeAndNil(ref __tempobj);
            FSocketSettings = (TElSocketSettings)__tempobj;
            __tempobj = FConnectionsAccess;
            SBUtils.__Global.FreeAndNil(ref __tempobj);
            FConnectionsAccess = (TElSharedResource)__tempobj;
            base.Destroy();
        }

        public TElTCPServerClientThread GetClientThreadByID(int ID)
        {
            FConnectionsAccess.WaitToRead();
            try
            {
                return GetClientThreadByIDNoLock(ID);
            }
            finally
            {
                FConnectionsAccess.Done();
            }
        }
		
		/// <summary>
		/// Under the write lock it closes the thread and takes it out of both collections; an
		/// unknown ID returns false and changes nothing.
		/// </summary>
		public bool CloseClient(int ThreadId, bool Forced)
		{
			object thread = null;
            String idStr = SBStrUtils.__Global.IntToStr(ThreadId);

			FConnectionsAccess.WaitToWrite();
			try
			{
				if ((FConnectionsMap.TryGetValue(idStr, ref thread)))
				{
					((TElTCPServerClientThread)thread).Close(Forced);
					FConnections.Remove(thread);
                    FConnectionsMap.Remove(idStr);
					return true;
				}

				return false;
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		public void  ListClients(TElStringList SL)
		{
            int i;
            TElTCPServerClientThread thread;

			FConnectionsAccess.WaitToRead();
			try
			{
                // Adds one line per session, made of the ID, address and port joined by "|"; ID 3
                // on port 51234 gives 3, then the address, then 51234. SL is not cleared first.
                for (i = 0; i < (FConnections.Count - 1) + 1; i++)
                {
                    thread = (TElTCPServerClientThread)FConnections[i];
                    SL.Add(SBStrUtils.__Global.IntToStr(thread.ThreadId) + "|" + thread.Address + "|" + SBStrUtils.__Global.IntToStr(thread.Port));
                }
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		public int SleepLen
		{
			get 
			{ 
				return FSleepLen; 
			}
			
			set 
			{ 
				FSleepLen = value; 
			}
		}
		
		public TElSocketSettings SocketSettings
		{
			get { return FSocketSettings; }
		}
	    
		public int ThreadCount
		{
			get
			{
				return GetThreadCount();
			}
		}
	    
		[IndexerName("Threads")]
		public TElTCPServerClientThread this[int Index] 
		{
			get { return GetClientThread(Index); } 
		}
	    
		public bool Active
		{
			get { return GetActive(); }
			set 
			{
				SetActive(value);
			}
		}

		/// <summary>
		/// Each event accessor combines or removes delegates on its backing field, so several
		/// handlers can be attached to one event and each of them is called.
		/// </summary>
		public event TSBTCPServerAcceptEvent OnAccept 
		{
			add 
			{
				FOnAccept = (TSBTCPServerAcceptEvent)Delegate.Combine(FOnAccept, value);
			}
			remove 
			{
				FOnAccept = (TSBTCPServerAcceptEvent)Delegate.Remove(FOnAccept, value);
			}
		}
		
		public event TSBTCPServerConnectEvent OnConnect 
		{
			add 
			{
				FOnConnect = (TSBTCPServerConnectEvent)Delegate.Combine(FOnConnect, value);
			}
			remove 
			{
				FOnConnect = (TSBTCPServerConnectEvent)Delegate.Remove(FOnConnect, value);
			}
		}

		public event TSBTCPServerDisconnectEvent OnDisconnect 
		{
			add 
			{
				FOnDisconnect = (TSBTCPServerDisconnectEvent)Delegate.Combine(FOnDisconnect, value);
			}
			remove 
			{
				FOnDisconnect = (TSBTCPServerDisconnectEvent)Delegate.Remove(FOnDisconnect, value);
			}
		}
		
		public event TSBSendEvent OnSend 
		{
			add 
			{
				FOnSend = (TSBSendEvent)Delegate.Combine(FOnSend, value);
			}
			remove 
			{
				FOnSend = (TSBSendEvent)Delegate.Remove(FOnSend, value);
			}
		}
		
		public event TSBReceiveEvent OnReceive 
		{
			add 
			{
				FOnReceive = (TSBReceiveEvent)Delegate.Combine(FOnReceive, value);
			}
			remove 
			{
				FOnReceive = (TSBReceiveEvent)Delegate.Remove(FOnReceive, value);
			}
		}
		
		public event TSBOpenConnectionEvent OnOpenConnection 
		{
			add 
			{
				FOnOpenConnection = (TSBOpenConnectionEvent)Delegate.Combine(FOnOpenConnection, value);
			}
			remove 
			{
				FOnOpenConnection = (TSBOpenConnectionEvent)Delegate.Remove(FOnOpenConnection, value);
			}
		}
		
		public event TSBCloseConnectionEvent OnCloseConnection 
		{
			add 
			{
				FOnCloseConnection = (TSBCloseConnectionEvent)Delegate.Combine(FOnCloseConnection, value);
			}
			remove 
			{
				FOnCloseConnection = (TSBCloseConnectionEvent)Delegate.Remove(FOnCloseConnection, value);
			}
		}

		public event TSBTCPServerInternalExceptionEvent OnException 
		{
			add 
			{
				FOnException = (TSBTCPServerInternalExceptionEvent)Delegate.Combine(FOnException, value);
			}
			remove 
			{
				FOnException = (TSBTCPServerInternalExceptionEvent)Delegate.Remove(FOnException, value);
			}
		}
		
		public int BoundPort
		{
			get
			{ return GetBoundPort(); }
		}
		
		public string BoundAddress
		{
			get
			{ return GetBoundAddress(); }
		}
	    
		public string Host
		{
			get
			{ return FHost; }
			set
			{ FHost = value; }
		}
		
		public int Port
		{
			get
			{ return FPort; }
			set
			{ FPort = value; }
		}
		
		public int PortRangeFrom
		{
			get
			{ return FPortRangeFrom; }
			set
			{ FPortRangeFrom = value; }
		}
		
		public int PortRangeTo
		{
			get
			{ return FPortRangeTo; }
			set
			{ FPortRangeTo = value; }
		}

		public int SessionTimeout
		{
			get
			{ return FSessionTimeout; }
			set
			{ FSessionTimeout = value; }
		}
		
		public int HandshakeTimeout
		{
			get
			{ return FHandshakeTimeout; }
			set
			{ FHandshakeTimeout = value; }
		}
		
		public int SocketTimeout
		{
			get
			{ return FSocketTimeout; }
			set
			{ FSocketTimeout = value; }
		}
		
		public bool UseIPv6
		{
			get
			{ return FUseIPv6; }
			set
			{ FUseIPv6 = value; }
		}
		
		/// <summary>
		/// Both speed limits are copied onto each socket as it is accepted in HandleNewConnection.
		/// </summary>
		public int IncomingSpeedLimit
		{
			get
			{ return FIncomingSpeedLimit; }
			set
			{ FIncomingSpeedLimit = value; }
		}
		
		public int OutgoingSpeedLimit
		{
			get
			{ return FOutgoingSpeedLimit; }
			set
			{ FOutgoingSpeedLimit = value; }
		}
	}
}
