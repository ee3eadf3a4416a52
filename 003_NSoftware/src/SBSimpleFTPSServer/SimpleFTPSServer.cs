using System;
using System.Collections;

using SBSimpleFTPSServer;
using SBFTPSServer;
using SBFTPSCommon;
using SBBaseClasses;
using SBUsers;
using SBSocket;
using SBThreading;
using SBSharedResource;
using SBSessionPool;
using SBRandom;
using SBUtils;
using SBLists;
using SBTypes;









namespace SBSimpleFTPSServer
{
    public class __Global
    {




        public const int fraAuto = 1;
        public const int fraCustom = 2;
        public const int fraAbort = 3;
        public const int froUnknown = 0;
        public const int froDownload = 1;
        public const int froUpload = 2;
        internal const string SServerIsNotOpened = "Server is not opened";
        internal const string SFailedToBindServerSocket = "Failed to bind server socket";
        internal const string SFailedToListenOnServerSocket = "Failed to listen on server socket";
        internal const string SOperationNotSupported = "Operation is not supported";
        internal const string SControlChannelTransferError = "Control channel transfer error";
        internal const string SDataChannelTransferError = "Data channel transfer error";
        /// <summary>
        /// The %d placeholder receives the numeric error code.
        /// </summary>
        internal const string SReadFailed = "Read operation failed due to error %d";
        internal const string SWriteFailed = "Write operation failed due to error %d";
        internal const string SCloseFailed = "Close operation failed due to error %d";
        internal const string SWrongConnectionId = "Wrong connection ID";
        internal const string SUnassignedValidationHandler = "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.";

        public static bool G_FTPQuickListeningSocketDisposal = true;
    } /*class __Global*/

    public class Unit : __Global
    {
    } /*class Unit*/

    /// <summary>
    /// Error type for this server, with all constructors passing straight to EElFTPSServerError.
    /// </summary>
    internal class EElSimpleFTPSServerError : SBFTPSServer.EElFTPSServerError
    {

        public EElSimpleFTPSServerError(string AMessage) : base(AMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } /*class EElSimpleFTPSServerError*/
} /*namespace SBSimpleFTPSServer*/

namespace SBFTPSServer
{
    internal class EElFTPSServerError : SBBaseClasses.ESecureBlackboxError
    {

        public EElFTPSServerError(string AMessage) : base(AMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } /*class EElFTPSServerError*/
} /*namespace SBFTPSServer*/

namespace SBSimpleFTPSServer
{
    /// <summary>
    /// Background accept loop. Each new socket is offered to OnNewConnection, which may take it or
    /// set the reject flag.
    /// </summary>
    public class TElSimpleFTPSServerListeningThread : SBThreading.TElThread
    {
        protected internal bool FDisposed;
        protected internal SBSocket.TElSocket FSocket;
        protected internal TElSimpleFTPSServer FOwner;
        protected internal TSBSimpleFTPSListenerNewConnectionEvent FOnNewConnection;
        protected internal TNotifyEvent FOnClose;
        protected internal SBSocket.TElSocket FNewSocket;
        protected internal bool FReject;

        /// <summary>
        /// The listening socket is always closed when the loop ends, and OnClose always fires, even
        /// after an exception.
        /// </summary>
        protected override void Execute()
        {
            var __in = this;
            try
            {
                object Backup;
                Exception E;

                try
                {
                    while (!__in.Terminated)
                    {
                        // Reset before each Accept so that a timeout with no client leaves null,
                        // not the previous connection.
                        FNewSocket = null;
                        // The short accept timeout keeps the loop checking Terminated, so stopping
                        // the thread is not blocked by a wait for a client.
                        FSocket.Accept(1, ref FNewSocket);

                        if (FNewSocket != null)
                        {
                            // Rejection is the default only when no handler is set. With a handler
                            // present, the handler decides.
                            FReject = false;

                            if (FOnNewConnection != null)
                            {
                                __in.DoNewConnection();
                            }
                            else
                            {
                                FReject = true;
                            } /*if*/

                            try
                            {
                                // A rejected socket is closed and freed here. An accepted one
                                // belongs to whoever took it in the handler.
                                if (FReject)
                                {
                                    FNewSocket.Close(true);
                                    Backup = FNewSocket;
                                    SBUtils.__Global.FreeAndNil(ref Backup);
                                    FNewSocket = (SBSocket.TElSocket)Backup;
                                } /*if*/

                            }
                            catch (Exception ee)
                            {
                                E = ee;
                                // DefaultExceptionHandler decides whether the error is rethrown.
                                // If not, a failure to close one rejected socket does not end the
                                // loop.
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                    throw;
                            }
                        } /*if*/

                        // This pause keeps the loop from spinning when Accept returns at once.
                        System.Threading.Thread.Sleep(1);
                    } /*while*/

                }
                finally
                {
                    FSocket.Close(true);
                } /*tryf*/

            }
            catch (Exception e)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
                    throw;
            }
            finally
            {
                if (FOnClose != null)
                {
                    FOnClose(this);
                }
            } /*tryf*/
        } /*Execute*/

        protected internal void DoNewConnection()
        {
            if (FOnNewConnection != null)
            {
                FOnNewConnection(this, FNewSocket, ref FReject);
            }
        }/*DoNewConnection*/

        /// <summary>
        /// Frees the listening socket only on an explicit dispose. Repeated calls do nothing after
        /// the first.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (!FDisposed)
            {
                try
                {
                    if (Disposing)
                    {
                        object Backup = FSocket;
                        SBUtils.__Global.FreeAndNil(ref Backup);
                        FSocket = (SBSocket.TElSocket)Backup;
                        GC.SuppressFinalize(this);
                    } /*if*/

                    FDisposed = true;
                }
                finally
                {
                } /*tryf*/
            } /*if*/
        } /*Dispose*/

        /// <summary>
        /// CreateSuspended is ignored. The thread always starts suspended and without an owner.
        /// </summary>
        public TElSimpleFTPSServerListeningThread(bool CreateSuspended) : this((TElSimpleFTPSServer)null)
        {
        }

        /// <summary>
        /// The base thread is created suspended so that Socket and the handlers can be set before
        /// Start.
        /// </summary>
        public TElSimpleFTPSServerListeningThread(TElSimpleFTPSServer Owner) : base(true)
        {
            FDisposed = false;
            FOwner = Owner;
            FOnNewConnection = null;
            FOnClose = null;
        }/*new*/

        public SBSocket.TElSocket Socket
        {
            get
            {
                return FSocket;
            }
            set
            {
                FSocket = value;
            }
        }

        public event TSBSimpleFTPSListenerNewConnectionEvent OnNewConnection
        {
            add
            {
                FOnNewConnection = (TSBSimpleFTPSListenerNewConnectionEvent)Delegate.Combine(FOnNewConnection, value);
            }

            remove
            {
                FOnNewConnection = (TSBSimpleFTPSListenerNewConnectionEvent)Delegate.Remove(FOnNewConnection, value);
            }
        }

        public event TNotifyEvent OnClose
        {
            add
            {
                FOnClose = (TNotifyEvent)Delegate.Combine(FOnClose, value);
            }

            remove
            {
                FOnClose = (TNotifyEvent)Delegate.Remove(FOnClose, value);
            }
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return TElSimpleFTPSServerListeningThread.MetaClass.Instance;
        }
        public new class MetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly TElSimpleFTPSServerListeningThread.MetaClass Instance;
            protected MetaClass()
            {
            }
            static MetaClass()
            {
                Instance = new TElSimpleFTPSServerListeningThread.MetaClass();
            }
            public override System.Type ActualType()
            {
                return typeof(TElSimpleFTPSServerListeningThread);
            }
            public override object @new(bool CreateSuspended)
            {
                return new TElSimpleFTPSServerListeningThread(CreateSuspended);
            }
            public virtual object @new(TElSimpleFTPSServer Owner)
            {
                return new TElSimpleFTPSServerListeningThread(Owner);
            }
        }
    } /*class TElSimpleFTPSServerListeningThread*/
} /*namespace SBSimpleFTPSServer*/

namespace SBSessionPool
{
    public class TElSessionPool : SBBaseClasses.TSBControlBase
    {
        private int FTimeout;
        private SBLists.ArrayList FList;
        private SBSharedResource.TElSharedResource FSharedResource;
        private int FInterval;
        private int FMaxCount;
        private uint FLastExpirationCheck;
        private TSBSessionCreatedEvent FOnSessionCreated;
        private TSBSessionReleasedEvent FOnSessionReleased;
        private SBSSLCommon.TElSSLSessionTicketManager FTLS13SessionTickets;
        private byte[] FStatelessSymmetricKey;
        private byte[] FStatelessHMACKey;

        /// <summary>
        /// Order matters: the released handler sees the ID and SessionInfo before either is freed
        /// or cleared.
        /// </summary>
        protected void DropSession(TSBSessionContext Ctx)
        {
            if (FOnSessionReleased != null)
            {
                FOnSessionReleased(this, Ctx.SessionID, Ctx.SessionInfo);
            }

            // SessionInfo is freed only when the entry owns it. Otherwise the object is left to
            // whoever supplied it.
            if (Ctx.FreeOnRelease)
            {
                object Backup = Ctx.SessionInfo;
                SBUtils.__Global.FreeAndNil(ref Backup);
            }

            Ctx.SessionInfo = null;
            SBUtils.__Global.ReleaseArray(ref Ctx.SessionID);
            SBUtils.__Global.ReleaseArray(ref Ctx.MasterKey);
            Ctx.Cleanup();
        } /*DropSession*/

        /// <summary>
        /// Unlike DropSession, this leaves the ticket's byte arrays alone. RemoveTicket or the
        /// manager's Clear handles the ticket itself.
        /// </summary>
        protected void DropTLS13Session(SBSSLCommon.TElSSLSessionTicketInfo Ticket)
        {
            if (FOnSessionReleased != null)
            {
                FOnSessionReleased(this, Ticket.Ticket, Ticket.SessionInfo);
            }

            if (Ticket.FreeOnRelease)
            {
                object Backup = Ticket.SessionInfo;
                SBUtils.__Global.FreeAndNil(ref Backup);
                Ticket.SessionInfo = null;
            }
        } /*DropTLS13Session*/

        protected void OptionallyDropExpiredSessions()
        {
            var __in = this;
            int I;
            uint TC;
            TC = SBUtils.__Global.GetTickCount();

            // Expiry scans are throttled: the work below runs only once Interval milliseconds have
            // passed since the previous scan, so frequent Add or Remove calls do not each walk the
            // whole list.
            if (SBUtils.__Global.TickDiff(FLastExpirationCheck, TC) < (uint)FInterval)
                return;

            // The timestamp is recorded before the lock is taken, so a caller arriving during a
            // scan skips its own scan.
            FLastExpirationCheck = TC;
            FSharedResource.WaitToWrite();
            try
            {
                I = 0;
                while (I < FList.Count)
                {
                    // The index advances only when nothing is removed, because RemoveAt shifts the
                    // next entry into the current slot.
                    if (SBUtils.__Global.TickDiff(((SBSessionPool.TSBSessionContext)FList[I]).StartTime, SBUtils.__Global.GetTickCount()) > (uint)FTimeout)
                    {
                        __in.DropSession((TSBSessionContext)(FList[I]));
                        FList.RemoveAt(I);
                    }
                    else
                        I++;
                } /*while*/

                // Add always appends, so index 0 holds the oldest surviving entry and trimming to
                // MaxCount drops the oldest sessions first.
                while (FList.Count > FMaxCount)
                {
                    __in.DropSession((TSBSessionContext)(FList[0]));
                    FList.RemoveAt(0);
                }

                I = 0;
                while (I < FTLS13SessionTickets.Count - 1)
                {
                    // A ticket is dropped either when its manager marks it Expired or when it is
                    // older than the pool's Timeout, whichever comes first.
                    if (FTLS13SessionTickets[I].Expired || (SBUtils.__Global.TickDiff(FTLS13SessionTickets[I].Created, SBUtils.__Global.GetTickCount()) > (uint)FTimeout))
                    {
                        __in.DropTLS13Session(FTLS13SessionTickets[I]);
                        FTLS13SessionTickets.RemoveTicket(I);
                    }
                    else
                        I++;
                } /*while*/

                // The same MaxCount limit applies separately to tickets, so the pool can hold up
                // to twice MaxCount items in all.
                while (FTLS13SessionTickets.Count > FMaxCount)
                {
                    __in.DropTLS13Session(FTLS13SessionTickets[0]);
                    FTLS13SessionTickets.RemoveTicket(0);
                }

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*OptionallyDropExpiredSessions*/

        /// <summary>
        /// Returns a copy whose arrays are cloned but whose SessionInfo object is shared, so a
        /// caller's copy cannot change the stored keys.
        /// </summary>
        protected TSBSessionContext DuplicateContext(TSBSessionContext Ctx)
        {
            TSBSessionContext Result;
            Result.SessionID = SBUtils.__Global.CloneArray(Ctx.SessionID);
            Result.MasterKey = SBUtils.__Global.CloneArray(Ctx.MasterKey);
            Result.Version = Ctx.Version;
            Result.StartTime = Ctx.StartTime;
            Result.AuthDone = Ctx.AuthDone;
            Result.SessionInfo = Ctx.SessionInfo;
            // The copy never owns SessionInfo. Releasing it must not free an object the pooled
            // entry still holds.
            Result.FreeOnRelease = false;
            return Result;
        }/*DuplicateContext*/

        protected void SetInterval(int Interval)
        {
            var __in = this;
            FInterval = Interval;
        }/*SetInterval*/

        public TElSessionPool(SBBaseClasses.Component Owner)
        {
            FList = new SBLists.ArrayList();
            FSharedResource = new SBSharedResource.TElSharedResource();
            FTLS13SessionTickets = new SBSSLCommon.TElSSLSessionTicketManager();
            FMaxCount = 100;
            // Ten minutes (600,000 ms). Both Timeout and Interval are in milliseconds.
            FTimeout = 600000;
            FLastExpirationCheck = 0;
            FInterval = 1000;
            // Each pool instance makes fresh 16-byte random symmetric and HMAC keys, and Destroy
            // releases them. Nothing here persists them.
            SBUtils.__Global.SetLength(ref FStatelessSymmetricKey, 16);
            SBRandom.__Global.SBRndGenerate(FStatelessSymmetricKey, 0, 16);
            SBUtils.__Global.SetLength(ref FStatelessHMACKey, 16);
            SBRandom.__Global.SBRndGenerate(FStatelessHMACKey, 0, 16);
        }

        public TElSessionPool() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// Every classic session is dropped first, so released handlers fire and owned SessionInfo
        /// objects are freed before the containers go.
        /// </summary>
        public override void Destroy()
        {
            var __in = this;
            int I, stop;
            stop = FList.Count - 1;
            I = 0;
            if (I <= stop)
            {
                stop++;
                do
                {
                    // Null slots are skipped. An item that is present is unboxed into a
                    // TSBSessionContext.
                    if (FList[I] != null)
                        __in.DropSession((TSBSessionContext)(FList[I]));

                    I++;
                } while (I != stop);
            } /*for*/

            object Backup = FList;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FList = (SBLists.ArrayList)Backup;
            Backup = FSharedResource;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FSharedResource = (SBSharedResource.TElSharedResource)Backup;
            Backup = FTLS13SessionTickets;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FTLS13SessionTickets = (SBSSLCommon.TElSSLSessionTicketManager)Backup;
            SBUtils.__Global.ReleaseArray(ref FStatelessSymmetricKey);
            SBUtils.__Global.ReleaseArray(ref FStatelessHMACKey);
            base.Destroy();
        }

        public void Add(object Server, int Version, byte[] MasterKey, byte[] SessionID, bool AuthDone, object SessInfo, bool FreeOnRelease)
        {
            var __in = this;
            TSBSessionContext Ctx;
            // Duplicate IDs are ignored, including an ID whose stored entry has timed out but not
            // yet been swept. GetContext returns null for such an entry. This check takes its own
            // read lock, apart from the write section below.
            if (__in.GetContext(SessionID) != null)
                return;

            if (FOnSessionCreated != null)
            {
                // The handler runs outside the lock and may replace SessInfo and FreeOnRelease
                // before they are stored.
                FOnSessionCreated(this, Server, SessionID, ref SessInfo, ref FreeOnRelease);
            }

            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                Ctx.SessionID = SBUtils.__Global.CloneArray(SessionID);
                Ctx.MasterKey = SBUtils.__Global.CloneArray(MasterKey);
                Ctx.Version = Version;
                // StartTime is the insertion tick. Expiry is measured from it, and later lookups
                // do not refresh it.
                Ctx.StartTime = SBUtils.__Global.GetTickCount();
                Ctx.AuthDone = AuthDone;
                Ctx.SessionInfo = SessInfo;
                Ctx.FreeOnRelease = FreeOnRelease;
                FList.Add(Ctx);
            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*Add*/

        public void AddTLS13Session(object Server, uint Lifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket, byte[] Key, int HashAlg, short CipherSuite, string ServerName, object SessInfo, bool FreeOnRelease)
        {
            var __in = this;
            if (FOnSessionCreated != null)
            {
                // Unlike Add, tickets get no duplicate check before insertion.
                FOnSessionCreated(this, Server, Ticket, ref SessInfo, ref FreeOnRelease);
            }

            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                FTLS13SessionTickets.AddTicket(Lifetime, TicketAgeAdd, Nonce, Ticket, Key, HashAlg, CipherSuite, ServerName, SessInfo, FreeOnRelease);
            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*AddTLS13Session*/

        public void Remove(byte[] SessionID)
        {
            var __in = this;
            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                int I, stop;
                stop = FList.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        // Only the first match is removed. The loop stops right after RemoveAt, so
                        // the shifted indexes are never used.
                        if (SBUtils.__Global.CompareMem(((SBSessionPool.TSBSessionContext)FList[I]).SessionID, SessionID))
                        {
                            __in.DropSession((TSBSessionContext)(FList[I]));
                            FList.RemoveAt(I);
                            break;
                        } /*if*/

                        I++;
                    } while (I != stop);
                } /*for*/

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*Remove*/

        public void RemoveTLS13Session(byte[] Identity)
        {
            var __in = this;
            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                int I, stop;
                stop = FTLS13SessionTickets.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        if (SBUtils.__Global.CompareContent(Identity, FTLS13SessionTickets[I].Ticket))
                        {
                            __in.DropTLS13Session(FTLS13SessionTickets[I]);
                            FTLS13SessionTickets.RemoveTicket(I);
                            break;
                        } /*if*/

                        I++;
                    } while (I != stop);
                }

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*RemoveTLS13Session*/

        public object GetContext(byte[] SessionID)
        {
            var __in = this;
            int I;
            object Result;
            Result = null;
            FSharedResource.WaitToRead();
            try
            {
                int stop;
                stop = FList.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        if (SBUtils.__Global.CompareMem(((SBSessionPool.TSBSessionContext)FList[I]).SessionID, SessionID))
                        {
                            // A matching entry older than Timeout yields null. It is not removed
                            // here; removal waits for the next sweep under a write lock.
                            if (SBUtils.__Global.TickDiff(((SBSessionPool.TSBSessionContext)FList[I]).StartTime, SBUtils.__Global.GetTickCount()) < (uint)FTimeout)
                                Result = __in.DuplicateContext((TSBSessionContext)(FList[I]));

                            // The search stops at the first ID match whether or not it has
                            // expired, so a later duplicate is never returned.
                            break;
                        }
                        else
                            I++;
                    } while (I != stop);
                } /*for*/

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
            return Result;
        } /*GetContext*/

        public byte[] GetTLS13Session(byte[] Identity, uint ObfuscatedAge, ref int HashAlg, ref short CipherSuite, ref object SessInfo)
        {
            int I;
            int Age;
            byte[] Result;
            FSharedResource.WaitToRead();
            try
            {
                // Callers get an empty array, never null, when no ticket matches or the match is
                // too old.
                Result = SBUtils.__Global.EmptyArray();
                int stop;
                stop = FTLS13SessionTickets.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        if (SBUtils.__Global.CompareContent(FTLS13SessionTickets[I].Ticket, Identity))
                        {
                            Age = FTLS13SessionTickets[I].Age;
                            // Age is in milliseconds and TicketLifetime in seconds. For example, a
                            // 7200 s lifetime allows ages below 7,200,000 ms. A negative age is
                            // also accepted.
                            if ((uint)Age < (FTLS13SessionTickets[I].TicketLifetime * 1000) || Age < 0)
                            {
                                // The key is cloned so the caller can release its copy without
                                // touching the stored ticket.
                                Result = SBUtils.__Global.CloneArray(FTLS13SessionTickets[I].Key);
                                HashAlg = FTLS13SessionTickets[I].HashAlgorithm;
                                CipherSuite = FTLS13SessionTickets[I].CipherSuite;
                                SessInfo = FTLS13SessionTickets[I].SessionInfo;
                            }

                            break;
                        } /*if*/

                        I++;
                    } while (I != stop);
                } /*for*/

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
            return Result;
        }/*GetTLS13Session*/

        public void ClearSessionInfo()
        {
            var __in = this;
            FSharedResource.WaitToWrite();
            try
            {
                while (FList.Count > 0)
                {
                    __in.DropSession((TSBSessionContext)(FList[0]));
                    FList.RemoveAt(0);
                }

                // Tickets are cleared in bulk without DropTLS13Session, so no released event fires
                // for them and their SessionInfo is not freed here.
                FTLS13SessionTickets.Clear();
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Takes effect at the next lookup or sweep. Entries already stored are not touched when it
        /// changes.
        /// </summary>
        public int Timeout
        {
            get
            {
                return FTimeout;
            }
            set
            {
                FTimeout = value;
            }
        }

        public int Interval
        {
            get
            {
                return FInterval;
            }
            set
            {
                var __in = this;
                __in.SetInterval(value);
            }
        }

        /// <summary>
        /// Lowering this trims the oldest entries only at the next sweep, not on assignment.
        /// </summary>
        public int MaxCount
        {
            get
            {
                return FMaxCount;
            }
            set
            {
                FMaxCount = value;
            }
        }

        public byte[] StatelessSymmetricKey
        {
            get
            {
                return FStatelessSymmetricKey;
            }
        }

        public byte[] StatelessHMACKey
        {
            get
            {
                return FStatelessHMACKey;
            }
        }

        public SBSSLCommon.TElSSLSessionTicketManager TLS13SessionTickets
        {
            get
            {
                return FTLS13SessionTickets;
            }
        }

        public event TSBSessionCreatedEvent OnSessionCreated
        {
            add
            {
                FOnSessionCreated = (TSBSessionCreatedEvent)Delegate.Combine(FOnSessionCreated, value);
            }

            remove
            {
                FOnSessionCreated = (TSBSessionCreatedEvent)Delegate.Remove(FOnSessionCreated, value);
            }
        }

        public event TSBSessionReleasedEvent OnSessionReleased
        {
            add
            {
                FOnSessionReleased = (TSBSessionReleasedEvent)Delegate.Combine(FOnSessionReleased, value);
            }

            remove
            {
                FOnSessionReleased = (TSBSessionReleasedEvent)Delegate.Remove(FOnSessionReleased, value);
            }
        }
    } /*class TElSessionPool*/

    /// <summary>
    /// This is a value type, so FList stores boxed copies. Changing a copy from the list does not
    /// change the stored entry, but SessionInfo still points to the same shared object.
    /// </summary>
    public struct TSBSessionContext
    {
        public byte[] SessionID;
        public byte[] MasterKey;
        public int Version;
        public uint StartTime;
        public bool AuthDone;
        public object SessionInfo;
        public bool FreeOnRelease;

        /// <summary>
        /// Clears only this copy's references. Other copies made from the same entry keep their own
        /// arrays.
        /// </summary>
        public void Cleanup()
        {
            SBUtils.__Global.ReleaseArray(ref SessionID);
            SBUtils.__Global.ReleaseArray(ref MasterKey);
            SessionInfo = null;
        }/*Cleanup*/
    } /*TSBSessionContext*/

    internal static class TSBSessionID
    {
        public static byte[] Value;
    }

    internal static class PSBSessionContext
    {
        public static TSBSessionContext Value;
    }
} /*namespace SBSessionPool*/

namespace SBFTPSCommon
{
    /// <summary>
    /// User list whose entries must all be TElFTPSUser. Lookups by index throw when another user
    /// class is found.
    /// </summary>
    public class TElFTPSUsers : SBUsers.TElUsers
    {
        protected internal override SBUsers.TElCustomUser DoCreateNewUser()
        {
            SBUsers.TElCustomUser Result;
            Result = new TElFTPSUser("");
            return Result;
        }

        protected internal TElFTPSUser GetFTPSUsers(int Index)
        {
            TElFTPSUser Result;
            SBUsers.TElCustomUser Obj;
            Obj = base[Index];
            // Throws on a non-FTPS user instead of returning null, unlike FindFTPSUser.
            if (Obj is TElFTPSUser)
                Result = Obj as TElFTPSUser;
            else
                throw new SBUsers.EElUserStorageError("Invalid user class");

            return Result;
        }

        public void AddFTPSUser(string UserName, string Password)
        {
            TElFTPSUser.MetaClass.Instance.AddUser(this, UserName, Password);
        }

        public void AddFTPSUser(string UserName, string Password, string BasePath)
        {
            TElFTPSUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath);
        }

        public void AddFTPSUser(string UserName, string Password, string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
        {
            TElFTPSUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath, OutgoingSpeedLimit, IncomingSpeedLimit);
        }

        /// <summary>
        /// Copies the stored salt and password hash rather than a plain password, so the account
        /// keeps the same credentials.
        /// </summary>
        public override void AddUniversalUser(SBUsers.TElUniversalUser User)
        {
            var __in = this;
            TElFTPSUser Backup;
            Backup = new TElFTPSUser(User.Name);
            Backup.SetHashedPassword(User.Salt, User.Password, false);
            Backup.FBasePath = User.BasePath;
            Backup.FOutgoingSpeedLimit = User.OutgoingSpeedLimit;
            Backup.FIncomingSpeedLimit = User.IncomingSpeedLimit;
            __in.AddUser(Backup);
        } /*AddUniversalUser*/

        public override void InsertUniversalUser(int Index, SBUsers.TElUniversalUser User)
        {
            var __in = this;
            TElFTPSUser Backup;
            Backup = new TElFTPSUser(User.Name);
            Backup.SetHashedPassword(User.Salt, User.Password, false);
            Backup.FBasePath = User.BasePath;
            Backup.FOutgoingSpeedLimit = User.OutgoingSpeedLimit;
            Backup.FIncomingSpeedLimit = User.IncomingSpeedLimit;
            __in.InsertUser(Index, Backup);
        }

        public override void UpdateUniversalUser(int Index, SBUsers.TElUniversalUser User)
        {
            var __in = this;
            SBFTPSCommon.TElFTPSUser TempUser;
            __in.WriteLock();
            try
            {
                // The fetch and all field updates happen under one write lock, so readers never
                // see a partly updated user.
                TempUser = __in.GetFTPSUsers(Index);
                TempUser.SetHashedPassword(User.Salt, User.Password, true);
                TempUser.FBasePath = User.BasePath;
                TempUser.FOutgoingSpeedLimit = User.OutgoingSpeedLimit;
                TempUser.FIncomingSpeedLimit = User.IncomingSpeedLimit;
            }
            finally
            {
                __in.Unlock();
            } /*tryf*/
        }/*UpdateUniversalUser*/

        public void UpdateFTPSUser(string UserName, string Password)
        {
            var __in = this;
            // A replace, not an edit. The user moves to the end of the list, and the base path and
            // speed limits fall back to those of the two-argument add.
            __in.DeleteUser(UserName);
            __in.AddFTPSUser(UserName, Password);
        }

        /// <summary>
        /// Returns null both when the name is missing and when the stored user is of another class.
        /// </summary>
        public TElFTPSUser FindFTPSUser(string UserName)
        {
            var __in = this;
            TElFTPSUser Result;
            SBUsers.TElCustomUser Obj;
            Obj = __in.FindUser(UserName);
            if (Obj is TElFTPSUser)
                Result = Obj as TElFTPSUser;
            else
                Result = null;

            return Result;
        }

        [System.Runtime.CompilerServices.IndexerName("FTPSUsers")]
        public TElFTPSUser this[int Index]
        {
            get
            {
                var __in = this;
                return __in.GetFTPSUsers(Index);
            }
        }

        public TElFTPSUsers(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
        {
        }
    } /*class TElFTPSUsers*/
} /*namespace SBFTPSCommon*/
